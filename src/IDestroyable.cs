//맞을 수 있는 것
public interface IDestroyable {
    void OnHit(DmgInfo d);
    void OnBlock(DmgInfo d);
}

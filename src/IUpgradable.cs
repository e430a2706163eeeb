//업그레이드, 수리할 수 있는 것
public interface IUpgradable {
}

using UnityEngine;

//2D 투척물 (단검, 화살). PawnSimple2D.Rpc_throwMain이 풀에서 꺼내 바라보는 방향(tr.right)으로 d.speed만큼 날린다.
//상대편 폰에 맞으면 PawnSimple2D의 피격 경로(방어, 넉백, 깜빡임)로 d를 넘기고 풀로 돌아간다.
public class Shot2D : Shot {
    DmgInfo d;
    float leftLife;

    public override void Init(DmgInfo _d) {
        d = _d;
        leftLife = life;
        enabled = true;
    }

    void Update() {
        leftLife -= Time.deltaTime;
        if (leftLife <= 0) {
            PoolManager.ins.ReturnObjToPool(d.p, this);
            return;
        }
        float dist = d.speed * Time.deltaTime;
        var hit = Physics2D.Raycast(tr.position, tr.right, dist, lmask_attackable);
        if (hit && (!hit.collider.CompareTag(d.from.tag) || hit.collider.CompareTag("H"))) {
            if (p_hit) {
                PoolManager.ins.GetObjectFromPool(p_hit, hit.point, Quaternion.identity);
            }
            // 던진 클라이언트만 타격을 보낸다 (Melee와 같이)
            if (d.from.pView.isMine) {
                hit.collider.SendMessage("OnHit", d, SendMessageOptions.DontRequireReceiver);
            }
            PoolManager.ins.ReturnObjToPool(d.p, this);
            return;
        }
        tr.position += tr.right * dist;
    }
}

using UnityEngine;

//한 번의 타격 정보. 무기의 d가 모든 Shot에 넘겨지므로 값으로 복사되는 struct.
public struct DmgInfo {
    public float dmg;
    public float crtRate;
    public Controllable from;   //함정, 존, 낙하는 null
    public Actor to;
    public Vector3 force;
    public float offensePoint;
    public DmgType dmgType;
    public Shot p;              //풀에 돌려줄 프리팹
    public RaycastHit hit;
    public float speed;
    public BuffType buffType;
    public int buffLv;
}

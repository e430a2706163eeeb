//Animator 파라미터 해시. AniManager.Awake에서 채운다.
public static class AnimParam {
    /// <summary>
    /// These are plain static ints, so each stays 0 until something assigns it; read them only
    /// after that.
    /// </summary>
    public static int checkType;
    public static int type;
    public static int moveX;
    public static int moveY;
    public static int posY;
    public static int angY;
    public static int velY;
    public static int tJump;
    public static int headPosY;
    public static int spineLookFactor;
    public static int movedByRMotion;

    //type 파라미터 값
    public enum Type {
        /// <summary>
        /// The integer written to the type parameter: Idle is 0, Guard is 1.
        /// </summary>
        Idle,
        Guard
    }
}

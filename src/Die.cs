//죽음의 원인과 킬 메세지
public class Die {
    public enum Type {
        OnAttacked
    }

    /// <summary>
    /// An empty or null killer gives the plain death line; otherwise the killer comes first, in the
    /// current language.
    /// </summary>
    public static string GetChatMsg(Die.Type type, string victim, string killer) {
        if (string.IsNullOrEmpty(killer)) {
            return JLang.Get(victim + " died.", victim + " 사망");
        }
        return JLang.Get(killer + " killed " + victim, killer + "(이)가 " + victim + "(을)를 처치");
    }
}

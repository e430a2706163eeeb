//현재 언어(User.locale)에 맞는 텍스트를 돌려준다.
public static class JLang {

    [System.Serializable]
    public class Data {
        public string en;
        public string ko;

        public Data() { }

        public Data(string _en, string _ko) {
            en = _en;
            ko = _ko;
        }
    }

    //긴 텍스트(설명, 대사)
    [System.Serializable]
    public class LongData {
        public string en;
        public string ko;
    }

    static Locale locale {
        // With no User instance, text falls back to English.
        get { return User.ins ? User.ins.locale : Locale.en; }
    }

    public static string Get(string _en, string _ko) {
        // Korean is used only when it is chosen and non-empty; e.g. ko chosen with an empty ko
        // string returns the en text.
        return locale == Locale.ko && !string.IsNullOrEmpty(_ko) ? _ko : _en;
    }

    public static string Get(Data _d) {
        return ToStr(_d);
    }

    /// <summary>
    /// A null Data gives an empty string instead of throwing.
    /// </summary>
    public static string ToStr(this Data _d) {
        return _d == null ? string.Empty : Get(_d.en, _d.ko);
    }

    public static string ToStr(this LongData _d) {
        return _d == null ? string.Empty : Get(_d.en, _d.ko);
    }
}

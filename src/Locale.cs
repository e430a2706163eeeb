//언어 선택. JLang이 User.ins.locale로 텍스트를 고른다.
public enum Locale {
    en,
    ko
}

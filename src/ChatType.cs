//채팅 종류. ChatManager의 스타일 키
public enum ChatType {
    All,
    System,
    Notice
}

using UnityEngine.Events;

// Detector의 e_detected / e_detectionLost 를 인스펙터에서 연결하기 위한 구체 타입.
[System.Serializable]
public class ActorEvent : UnityEvent<Actor>
{
}

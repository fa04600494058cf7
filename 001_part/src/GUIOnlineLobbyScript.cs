using UnityEngine;

// The online lobby screen (UIStage.MultiPlayerLobby).
[System.Serializable]
public class GUIOnlineLobbyScript : MonoBehaviour
{
}

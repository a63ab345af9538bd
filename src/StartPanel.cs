using UnityEngine;

/// <summary>
/// Start screen named by UIManager. Nothing in the game opens it.
/// </summary>
public class StartPanel : MonoBehaviour
{
}

/*
 * Shows splash and banner ads and loads static data on Awake, starts the battle on Start, and
 * opens the exit panel when Escape is pressed.
 */
using UnityEngine;

public class Main : MonoBehaviour
{
    void Awake()
    {
        ControlsBase<AdControl>.Instance.ShowSplash();
        ControlsBase<AdControl>.Instance.ShowBanner();

        Singleton2<StaticData>.Instance.InitInfo();
    }

    void Start()
    {
        MonoSingleton<BattleManager>.Instance.StartGame();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            UIManager.Instance.ExitPanel.Open();
        }
    }
}

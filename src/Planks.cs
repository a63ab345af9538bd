/*
 * A gate holding a target ball. When a cube at or above the target's level touches the gate or one
 * of its PlanksItem parts, the game pauses, the animation steps, and 1.5 s later the cube flies
 * into the target. isOpen lets this happen once per SetLevel, which rearms the gate and re-enables
 * both blocking colliders. 0.6 s after the unlock, the animation steps again,
 * BattleManager.ShakeUp runs and both colliders turn off.
 */
using UnityEngine;

public class Planks : MonoBehaviour
{

    public Cube cube;
    private Animator anim;
    public PlanksItem[] items;
    public BoxCollider box;
    public BoxCollider box2;
    bool isOpen;

    void Start()
    {
        // The target is the first Cube among the children. Each PlanksItem child is handed this
        // gate so its collisions are forwarded here.
        cube = transform.GetComponentInChildren<Cube>();
        anim = transform.GetComponent<Animator>();
        items = transform.GetComponentsInChildren<PlanksItem>();
        for (int i = 0; i < items.Length; i++)
        {
            items[i].Init(this);
        }
    }

    public void Next()
    {
        anim.SetTrigger("GoOn");
    }

    public void ResetAnim()
    {

    }

    public void SetLevel(int level)
    {
        cube.SetLevel(level);
        isOpen = false;
        box.enabled = true;
        box2.enabled = true;
    }

    public void OnCollisionEnter(Collision collision)
    {
        TestLevel(collision);
    }

    public void OnCollisionStay(Collision collision)
    {
        TestLevel(collision);
    }

    public void TestLevel(Collision collision)
    {
        if (isOpen) return;

        if (collision.gameObject.tag == "Cube")
        {
            Cube cube = collision.transform.GetComponent<Cube>();
            if (cube != null)
            {
                // A target of level 5 is opened by a ball of level 5 or higher.
                if (cube.levelNum >= this.cube.levelNum)
                {

                    // While the battle is paused the touch is ignored without setting isOpen, so a
                    // later OnCollisionStay from the same contact can still open the gate.
                    if (MonoSingleton<BattleManager>.Instance.isPause)
                    {
                        return;
                    }

                    isOpen = true;
                    Next();
                    MonoSingleton<BattleManager>.Instance.PauseGame();

                    MonoSingleton<TimerSystem>.Instance.AddTimeTask(() =>
                    {
                        Unlock(cube);
                    }, 1.5f);
                }
            }
        }
    }

    /// <summary>
    /// Sends the touching cube onto the target ball and advances the level at once, while the
    /// collider switch-off waits 0.6 s.
    /// </summary>
    public void Unlock(Cube cube)
    {
        cube.Unlock(this.cube.transform);
        MonoSingleton<TimerSystem>.Instance.AddTimeTask(() =>
        {
            Next();
            MonoSingleton<BattleManager>.Instance.ShakeUp();
            box.enabled = false;
            box2.enabled = false;
        }, 0.6f);

        MonoSingleton<BattleManager>.Instance.NextLevel();
    }
}

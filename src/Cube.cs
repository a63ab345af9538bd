/*
 * Drives one pooled ball in a merge game. Its size comes from its level, and its texture and
 * colour come from BattleManager. When two ordinary balls of the same level touch, the faster one
 * tweens onto the other, recycles it and moves up one level. A smoke ball flies into any ordinary
 * ball and upgrades it. A shuffle ball pushes every listed cube away with an explosion force and
 * then recycles itself. isCollision marks balls already taken by a merge or unlock, so neither
 * side starts a second one.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Cube : MonoBehaviour
{
    /// <summary>
    /// Current level. The final size is 0.4 plus 0.1 per level, so level 3 is 0.7.
    /// </summary>
    public int levelNum = 0;
    public Rigidbody rbody;
    Collider boxCollider;
    private Material material;
    private Material material2;
    private Cube targetCube;
    /// <summary>
    /// Set while this ball is part of a merge or unlock, which blocks JudgeCollision from starting
    /// another. Init, SetSmokeBall and Upgrade clear it.
    /// </summary>
    private bool isCollision;
    /// <summary>
    /// Raised by OnTriggerStay and lowered again in this object's LateUpdate, so it reads true only
    /// from the physics step until the end of that frame.
    /// </summary>
    public bool isTrigger;
    public bool isShuffleBall;
    public bool isSmokeBall;
    /// <summary>
    /// Set when a ball-on-ball crash sound plays, on both balls, and cleared in LateUpdate, so one
    /// contact gives one sound per frame.
    /// </summary>
    public bool isSound;

    void Awake()
    {
        rbody = GetComponent<Rigidbody>();
        boxCollider = GetComponentInChildren<Collider>();
        // Reading material gives this renderer its own copy, so changing the texture here leaves
        // other balls untouched. material2 is set only when the mesh has a second material.
        material = GetComponentInChildren<MeshRenderer>().material;
        if (GetComponentInChildren<MeshRenderer>().materials.Length > 1)
        {
            material2 = GetComponentInChildren<MeshRenderer>().materials[1];
        }
    }

    void LateUpdate()
    {
        if (isTrigger)
        {
            isTrigger = false;
        }
        if (isSound)
        {
            isSound = false;
        }
    }

    /// <summary>
    /// Switches the ball from a frozen trigger to a solid body under gravity. A shuffle ball also
    /// schedules its own Recycle one second later, and JudgeCollision cancels that if the ball hits
    /// a cube first.
    /// </summary>
    public void OpenRigidbody()
    {
        boxCollider.isTrigger = false;
        rbody.useGravity = true;
        rbody.isKinematic = false;

        if (isShuffleBall)
        {
            Invoke("Recycle", 1f);
        }
    }

    /// <summary>
    /// Takes the ball out of the physics simulation so tweens can move it freely.
    /// </summary>
    public void CloseRigidbody()
    {
        boxCollider.isTrigger = true;
        rbody.useGravity = false;
        rbody.isKinematic = true;
    }

    /// <summary>
    /// Unlike Init, resets scale to full size at once instead of growing it from zero.
    /// </summary>
    public void SetSmokeBall()
    {
        isSmokeBall = true;
        isCollision = false;
        transform.localScale = Vector3.one;
        transform.localRotation = Quaternion.identity;
    }

    public void SetShuffleBall()
    {
        isShuffleBall = true;
    }
    /// <summary>
    /// Readies a pooled ball frozen, unrotated and at zero scale, so the tween started by SetLevel
    /// pops it in from nothing.
    /// </summary>
    public void Init(int level)
    {
        isCollision = false;
        CloseRigidbody();
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.zero;
        SetLevel(level);
    }
    public void SetLevel(int level)
    {
        levelNum = level;
        // Level 2 gives 0.4 + 2 × 0.1 = 0.6, the same value GetSize returns.
        SetSize(0.4f + level * 0.1f);
        SetTexture(level);
        SetColour(level);
    }

    public void SetSize(float size)
    {
        // Bouncy scale-in over 0.5 s: 1.5×, then 0.8×, then 1.2× the target, settling on the
        // target. For size 0.6 the steps are 0.9, 0.48, 0.72 and 0.6.
        DOTween.Sequence()
            .Append(transform.DOScale(new Vector3(size * 1.5f, size * 1.5f, size * 1.5f), 0.15f))
            .Append(transform.DOScale(new Vector3(size * 0.8f, size * 0.8f, size * 0.8f), 0.15f))
            .Append(transform.DOScale(new Vector3(size * 1.2f, size * 1.2f, size * 1.2f), 0.1f))
            .Append(transform.DOScale(new Vector3(size, size, size), 0.1f));
    }

    /// <summary>
    /// Returns the final size for the current level straight away, even while the SetSize tween is
    /// still running.
    /// </summary>
    public float GetSize()
    {
        return 0.4f + levelNum * 0.1f;
    }

    public void SetColour(int level)
    {
        // Fades the second material to the level colour over 0.2 s.
        material2.DOColor(MonoSingleton<BattleManager>.Instance.GetColor(level), 0.2f);
    }
    public void SetTexture(int level)
    {
        material.mainTexture = MonoSingleton<BattleManager>.Instance.GetTexture(level);
    }

    /// <summary>
    /// Every contact first goes through JudgeCollision. A Changjing-tagged object always gives a
    /// crash sound. Another cube gives one only while this ball's isSound is clear, and marking the
    /// other cube too stops its matching event from playing a second sound.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        JudgeCollision(collision);

        if (collision.gameObject.tag == "Changjing")
        {
            MonoSingleton<BattleManager>.Instance.PlaySoundEffect(SoundType.Crash);
        }
        else if (collision.gameObject.tag == "Cube" && !isSound)
        {
            MonoSingleton<BattleManager>.Instance.PlaySoundEffect(SoundType.Crash);
            isSound = true;
            Cube cube = collision.transform.GetComponent<Cube>();
            if (cube != null)
            {
                cube.isSound = true;
            }
        }
    }

    /// <summary>
    /// Running the check on stay as well lets two same-level balls already resting together still
    /// merge.
    /// </summary>
    void OnCollisionStay(Collision collision)
    {
        JudgeCollision(collision);
    }

    /// <summary>
    /// Both balls receive the contact, and a ball already marked isCollision ignores it.
    /// </summary>
    public void JudgeCollision(Collision collision)
    {
        if (collision.gameObject.tag == "Cube")
        {
            Cube cube = collision.transform.GetComponent<Cube>();
            if (cube != null && !isCollision)
            {
                if (cube.levelNum == levelNum && !cube.isShuffleBall && !cube.isSmokeBall && !isShuffleBall && !isSmokeBall)
                {
                    // Speed is approximated as |vx| + |vy|. A ball moving at (2, -1) scores 3
                    // against 1 for (0, 1), so it does the merge. On a tie both balls pass the
                    // test, but the first to run marks the other's isCollision, so only one merge
                    // starts.
                    float a = Mathf.Abs(rbody.velocity.x) + Mathf.Abs(rbody.velocity.y);
                    float b = Mathf.Abs(cube.rbody.velocity.x) + Mathf.Abs(cube.rbody.velocity.y);

                    if (a >= b)
                    {
                        isCollision = true;
                        targetCube = cube;
                        targetCube.isCollision = true;
                        targetCube.CloseRigidbody();
                        CloseRigidbody();

                        Merge();
                    }
                }
                else
                {
                    // A smoke ball freezes only itself and flies into the target. The target keeps
                    // its level until Unlock's tween ends and upgrades it.
                    if (isSmokeBall && !cube.isShuffleBall && !cube.isSmokeBall)
                    {
                        isCollision = true;
                        targetCube = cube;
                        targetCube.isCollision = true;
                        CloseRigidbody();

                        Unlock(targetCube.transform);
                    }
                    else if (isShuffleBall)
                    {
                        // The force is 500 with radius 2 around this ball's position, applied to
                        // every cube in CubeManager's list.
                        List<Cube> list = Singleton2<CubeManager>.Instance.GetCubeList();
                        for (int i = 0; i < list.Count; i++)
                        {
                            list[i].rbody.AddExplosionForce(500, transform.position, 2);
                        }
                        // The recycle set up on release is no longer due.
                        CancelInvoke("Recycle");
                        Recycle();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only overlaps with a cube of a different level raise isTrigger.
    /// </summary>
    void OnTriggerStay(Collider other)
    {
        if (other.gameObject.tag == "Cube")
        {
            Cube cube = other.gameObject.GetComponent<Cube>();
            if (cube != null && cube.levelNum != levelNum)
            {
                isTrigger = true;
            }
        }
    }

    /// <summary>
    /// Tweens this ball onto target over 0.5 s while matching its scale and spinning 720° about
    /// world Y. A smoke ball then upgrades targetCube, which JudgeCollision sets beforehand. Any
    /// other ball, as when Planks calls this, just recycles at the end.
    /// </summary>
    public void Unlock(Transform target)
    {
        if (!isSmokeBall)
        {
            transform.DOMove(target.position, 0.5f).OnComplete(Recycle);
        }
        else
        {
            transform.DOMove(target.position, 0.5f).OnComplete(() =>
            {
                targetCube.Upgrade();
                Recycle();
            });
        }

        transform.DOScale(target.localScale, 0.5f);
        transform.DOBlendableRotateBy(new Vector3(0, 720, 0), 0.5f, RotateMode.WorldAxisAdd);
    }

    /// <summary>
    /// The move and the grow to 1.2× the current x scale take 0.2 s and end in Arrive. The 360°
    /// spin lasts 0.5 s, so it outlasts the move.
    /// </summary>
    private void Merge()
    {
        transform.DOMove(targetCube.transform.position, 0.2f).OnComplete(Arrive);
        transform.DOScale(new Vector3(transform.localScale.x * 1.2f, transform.localScale.x * 1.2f, transform.localScale.x * 1.2f), 0.2f);
        transform.DOBlendableRotateBy(new Vector3(0, 360, 0), 0.5f, RotateMode.WorldAxisAdd);
    }

    /// <summary>
    /// The absorbed target goes back to the pool before this ball upgrades and returns to physics.
    /// </summary>
    void Arrive()
    {
        targetCube.Recycle();
        Upgrade();
        OpenRigidbody();
    }

    /// <summary>
    /// Spawns a pooled Explode effect scaled to 1 + 0.1 × the old level (1.3 at level 3) and tinted
    /// on its second child with the next level's colour. It then adds score for the old level,
    /// clears isCollision so the ball can merge again, and raises the level by one, which reruns
    /// the SetSize tween.
    /// </summary>
    public void Upgrade()
    {
        MonoSingleton<BattleManager>.Instance.PlaySoundEffect(SoundType.Merge);

        GameObject go = MonoSingleton<ObjectPool>.Instance.Spawn("Explode");
        go.transform.position = transform.position;
        go.transform.localScale = new Vector3(1 + 0.1f * levelNum, 1 + 0.1f * levelNum, 1 + 0.1f * levelNum);
        go.transform.GetChild(1).GetComponent<SpriteRenderer>().color = MonoSingleton<BattleManager>.Instance.GetColor(levelNum + 1);

        Singleton2<GameData>.Instance.AddScore(levelNum);
        isCollision = false;
        SetLevel(++levelNum);
    }

    /// <summary>
    /// Only ordinary balls are taken out of CubeManager's list here, not smoke or shuffle balls.
    /// </summary>
    public void Recycle()
    {
        CloseRigidbody();
        if (!isShuffleBall && !isSmokeBall)
        {
            Singleton2<CubeManager>.Instance.RemoveCube(this);
        }
        MonoSingleton<ObjectPool>.Instance.Unspawn(gameObject);
    }
}

/*
 * Runs one round of a drop-and-merge ball game. The held ball follows horizontal drags and falls
 * when released. 0.4 s later a new ball of a random level is spawned, after a row of downward
 * raycasts decides whether the pile still has room for it; the failure panel appears when it does
 * not. Levels advance by building a new scene 12.8 units below, tweening the camera down and then
 * releasing the old scene. Input, spawning and the panels' pause, continue and restart calls all
 * share isPause, isControl and cube; map1 holds the active scene and map2 the previous one until
 * StartLevel releases it.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class BattleManager : MonoSingleton<BattleManager>
{
    /// <summary>
    /// Drop guide shown while dragging. NextScene replaces it with the new scene's own indicator,
    /// so it follows map1.
    /// </summary>
    public Transform indicate;
    /// <summary>
    /// Layer name that both raycasts are masked to, so only objects on that layer stop a ray.
    /// </summary>
    private readonly string ballLayer = "Ball";

    /// <summary>
    /// Filled from the hex table on the first GetColor call and reused after that.
    /// </summary>
    private Color[] colorList;
    /// <summary>
    /// Filled on the first GetTexture call with 32 textures, indexed by level minus one.
    /// </summary>
    private List<Texture> textureList;

    /// <summary>
    /// Screen x of the pointer on the previous frame; each frame the drag moves the ball by the
    /// difference.
    /// </summary>
    private float oldMousePosX;
    /// <summary>
    /// Gates Update. CreateCube sets it and releasing the ball clears it, so input is ignored until
    /// the next ball exists.
    /// </summary>
    private bool isControl;
    /// <summary>
    /// Ball currently held above the scene. After release it still points at the dropped ball until
    /// CreateCube replaces it.
    /// </summary>
    private Cube cube;
    //游戏暂停
    public bool isPause;
    //投放合成球
    private bool isLayDown;
    //使用道具
    private bool isUse;

    /// <summary>
    /// Bounds for GetLevel; Unity's integer Random.Range excludes the upper bound, so 1 and 3 give
    /// level 1 or 2. CleanGlobule also uses numMax as the highest level it clears.
    /// </summary>
    public int numMin = 1;
    public int numMax = 3;

    /// <summary>
    /// Scales the drag. With speed 0.5, a 100-pixel drag over a 0.02 s frame moves the ball 100 ×
    /// 0.02 × 0.5 = 1 unit.
    /// </summary>
    public float speed = 0.5f;

    /// <summary>
    /// Level of the ball about to be spawned. FailureDetection sizes its check by it, so it must be
    /// set before that call.
    /// </summary>
    private int nextLevel;
    //记录等级
    private int sceneCount;

    public AudioSource audio;
    /// <summary>
    /// Indexed by the integer value of SoundType.
    /// </summary>
    public AudioClip[] clip;

    public SceneObjItem map1;
    public SceneObjItem map2;
    /// <summary>
    /// 初始化
    /// </summary>
    public void StartGame()
    {
        cube = null;
        isPause = false;
        // With sceneCount reset, NextScene treats this as the first scene: placed at y 0 with its
        // aisle left closed.
        sceneCount = 0;
        NextScene(Singleton2<GameData>.Instance.PlayerInfo.Level);
        CreateCube(nextLevel = GetLevel());
    }

    public void LoadSoundEffect()
    {
        // Slot order (drop, spring, boom) must match the SoundType values, since PlaySoundEffect
        // indexes by the enum's integer.
        clip = new AudioClip[3];
        clip[0] = Resources.Load<AudioClip>("Music/ball_drop");
        clip[1] = Resources.Load<AudioClip>("Music/ball_spring");
        clip[2] = Resources.Load<AudioClip>("Music/ball_boom");
    }

    public void PlaySoundEffect(SoundType type)
    {
        // Loads the clips on first use, so callers need not call LoadSoundEffect first; SoundType
        // values must cast to 0–2.
        if (clip == null || clip.Length == 0)
        {
            LoadSoundEffect();
        }
        audio.PlayOneShot(clip[(int)type]);
    }

    private void Update()
    {
        if (isControl)
        {
            InputUpdate();
        }
    }
    /// <summary>
    /// 输入控制
    /// </summary>
    public void InputUpdate()
    {
        if (cube == null)
        {
            return;
        }

        if (isPause)
        {
            return;
        }

        // Presses that land on UI elements are ignored, so buttons do not also move or drop the
        // ball. On mobile the first touch's finger id is checked, elsewhere the mouse pointer.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (Input.touchCount > 0)
            {
                int fingerID = Input.GetTouch(0).fingerId;
                if (EventSystem.current.IsPointerOverGameObject(fingerID))
                {
                    return;
                }
            }
        }
        else
        {
            if (EventSystem.current.IsPointerOverGameObject())
            {
                return;
            }
        }

        // By default Unity's mouse calls also report the first touch, so this one branch handles
        // both platforms.
        if (Input.GetMouseButtonDown(0))
        {
            oldMousePosX = Input.mousePosition.x;
            indicate.gameObject.SetActive(true);
        }
        else if (Input.GetMouseButton(0))
        {
            float deltaX = Input.mousePosition.x - oldMousePosX;
            Vector3 ballPos = cube.transform.position;
            ballPos.x += deltaX * Time.deltaTime * speed;
            // Keeps the ball's world x within −1.9 to 1.9.
            if (ballPos.x > 1.9f)
            {
                ballPos.x = 1.9f;
            }
            else if (ballPos.x < -1.9f)
            {
                ballPos.x = -1.9f;
            }

            cube.transform.position = ballPos;
            // Storing the current x makes the next frame's delta relative to this frame rather
            // than to the press.
            oldMousePosX = Input.mousePosition.x;
            indicate.transform.position = new Vector3(ballPos.x, indicate.transform.position.y, indicate.transform.position.z);
            DrawFieldOfView();
        }
        else if (Input.GetMouseButtonUp(0))
        {
            // While the ball reports isTrigger, the release is ignored and the ball stays held, so
            // the player must release again later.
            if (cube.isTrigger)
            {
                return;
            }
            // Physics is turned on and isControl cleared so Update stops polling. CreateBall is
            // invoked by name after 0.4 s, so renaming it breaks the call silently.
            cube.OpenRigidbody();
            isControl = false;
            Invoke("CreateBall", 0.4f);
            indicate.gameObject.SetActive(false);
            // Parks the indicator at x 0, where the next ball spawns.
            indicate.transform.position = new Vector3(0, indicate.transform.position.y, indicate.transform.position.z);
        }
    }
    /// <summary>
    /// 生成新的球体
    /// </summary>
    public void CreateBall()
    {
        // The next level is rolled first because FailureDetection measures room and matches
        // against that level. The old cube reference is still set, so FailureDetection's null
        // guard passes.
        nextLevel = GetLevel();
        FailureDetection();
        CreateCube(nextLevel);
        // When no wide enough gap was found, the new ball is still created and the failure panel
        // is shown over it.
        if (!isLayDown)
        {
            UIManager.Instance.OverPanel.Show(false);
        }
    }
    /// <summary>
    /// 绘制视野
    /// </summary>
    public void DrawFieldOfView()
    {
        // Casts up to 10 units below the held ball against the Ball layer, taking the hit point,
        // or one unit below the ball when nothing is hit.
        Vector3 direction = -cube.transform.up;
        Ray ray = new Ray(cube.transform.position, direction);
        int mask = LayerMask.GetMask(ballLayer);
        Physics.Raycast(ray, out RaycastHit info, 10, mask);
        Vector3 originalPoint = cube.transform.position + direction;
        Vector3 newPoint = originalPoint;
        if (info.transform != null)
        {
            newPoint = info.point;
        }
    }

    /// <summary>
    /// 失败检测
    /// </summary>
    public void FailureDetection()
    {
        if (cube == null)
        {
            return;
        }
        // 4 / 0.05 gives 80 rays. root starts 2 left of the map origin and is stepped before each
        // cast, so the rays cover x from origin −1.95 to +2.0.
        const float interval = 0.05f;
        float rayCount = 4f / interval;
        // Clearance needed for the next ball: 0.5 plus 0.1 per level, e.g. 0.7 for level 2. The
        // rays start half of it above the origin.
        float height = 0.5f + nextLevel * 0.1f;

        Vector3 root = new Vector3(map1.origin.position.x - 2, map1.origin.position.y + height / 2, map1.origin.position.z);
        List<bool> boolList = new List<bool>();
        for (int i = 0; i < rayCount; i++)
        {
            root = root + new Vector3(interval, 0, 0);
            Vector3 direction = Vector3.down * 10;
            Ray ray = new Ray(root, direction);
            int mask = LayerMask.GetMask(ballLayer);
            // Ray length is 10 + height. A miss leaves info.transform null and newPoint 10 below
            // the root, which counts as free since 10 ≥ height.
            Physics.Raycast(ray, out RaycastHit info, 10 + height, mask);

            Vector3 newPoint = root + direction;
            bool Same = false;
            if (info.transform != null)
            {
                newPoint = info.point;
                Cube c = info.transform.GetComponent<Cube>();
                if (c != null && c.levelNum == nextLevel)
                {
                    Same = true;
                }
            }

            // A column is usable when the nearest ball lies at least height below the ray start,
            // or when the ball it hits has the same level as the next one.
            if (Vector3.Distance(root, newPoint) >= height || Same)
            {
                boolList.Add(true);
            }
            else
            {
                boolList.Add(false);
            }
        }
        //射线点的数量
        rayCount = (0.4f + nextLevel * 0.1f) / interval;
        // rayCount now holds the ball's width in columns, (0.4 + 0.1·level) / 0.05. A usable
        // column also needs every column from i − half + 1 to i + half − 2 to be usable, where
        // half is that width halved and truncated; indices past either end are skipped.
        bool isCreate = false;
        for (int i = 0; i < boolList.Count; i++)
        {
            //没有小球
            if (boolList[i])
            {
                bool SearchAll = true;
                for (int j = i - (int)(rayCount / 2) + 1; j < i + (int)(rayCount / 2) - 1; j++)
                {
                    if (j >= 0 && j < boolList.Count)
                    {
                        if (!boolList[j])
                        {
                            SearchAll = false;
                            break;
                        }
                    }
                }

                if (SearchAll)
                {
                    isCreate = true;
                    break;
                }
            }

        }

        // Records the outcome for CreateBall: true once any usable window is found, otherwise
        // false.
        if (!isCreate)
        {
            isLayDown = false;
            return;
        }
        isLayDown = true;
    }
    /// <summary>
    /// 继续游戏
    /// </summary>
    public void ContinueGame()
    {
        // Only clears the flag that InputUpdate checks each frame.
        isPause = false;
    }
    public void PauseGame()
    {
        isPause = true;
    }
    /// <summary>
    /// 过关
    /// </summary>
    public void PassBarrier()
    {
        // Pauses before the victory panel; tapping that panel later resumes play.
        PauseGame();
        UIManager.Instance.OverPanel.Show(true);
    }

    public void CleanAllBall()
    {
        // Objects go back through ObjectPool.UnspawnAll; CubeManager.CleanAllCube then only
        // empties its list.
        ObjectPool.Instance.UnspawnAll();
        Singleton2<CubeManager>.Instance.CleanAllCube();
    }

    public void Again()
    {
        // With sceneCount at 0 and both maps released, NextScene rebuilds a first scene at y 0,
        // and the camera is snapped back to y 3 without a tween.
        sceneCount = 0;
        CleanAllBall();
        ClearMap();
        NextScene(Singleton2<GameData>.Instance.PlayerInfo.Level);
        MoveCamera(new Vector3(0, 3, Camera.main.transform.position.z), true);
        ContinueGame();
        // The held ball went back to the pool with the others, so a new one waits, as in StartGame.
        CreateCube(nextLevel = GetLevel());
    }

    public void CleanGlobule()
    {
        // Recycles every ball at level numMax or lower, then the held ball, and spawns a fresh
        // one.
        List<Cube> cubeList = Singleton2<CubeManager>.Instance.GetCubeInLevelList(numMax);

        if (cubeList.Count > 0)
        {
            for (int i = 0; i < cubeList.Count; i++)
            {
                cubeList[i].Recycle();
            }
        }
        cube.Recycle();
        ContinueGame();
        CreateCube(nextLevel = GetLevel());
        Debug.Log("清除小球");
    }
    /// <summary>
    /// 生成小球
    /// </summary>
    /// <param name="level">等级</param>
    public void CreateCube(int level)
    {

        // Registers the ball with CubeManager and places it at x 0, z 0 at map1's origin height,
        // so map1 must already exist. Re-enables input.
        Cube newCube = Singleton2<CubeManager>.Instance.Create();
        cube = newCube;
        newCube.Init(level);

        newCube.transform.position = new Vector3(0, map1.origin.transform.position.y, 0);
        isControl = true;
    }

    /// <summary>
    /// 生成随机数
    /// </summary>
    /// <returns></returns>
    public int GetLevel()
    {
        // Returns an int from numMin up to numMax − 1; with 1 and 3 that is 1 or 2.
        return Random.Range(numMin, numMax);
    }

    public Texture GetTexture(int level)
    {
        if (textureList == null)
        {
            textureList = new List<Texture>();
            // Builds 32 textures once: ball_2 to ball_4096 (12), then 8K to 4096K and 8M to 4096M
            // (10 each). So level 1 maps to ball_2 and level 13 to 8K.
            int temp = 2;
            for (int i = 0; i <= 11; i++)
            {
                textureList.Add(Resources.Load<Texture>("Textures/ballNum/ball_" + temp + "_color"));
                temp *= 2;
            }
            temp = 8;
            for (int i = 0; i <= 9; i++)
            {
                textureList.Add(Resources.Load<Texture>("Textures/ballNum/ball_" + temp + "K_color"));
                temp *= 2;
            }
            temp = 8;
            for (int i = 0; i <= 9; i++)
            {
                textureList.Add(Resources.Load<Texture>("Textures/ballNum/ball_" + temp + "M_color"));
                temp *= 2;
            }
        }
        // level is 1-based; levels above 32 return null.
        if (level > textureList.Count)
        {
            return null;
        }
        return textureList[level - 1];
    }

    /// <summary>
    /// 获取颜色
    /// </summary>
    /// <param name="level">合成等级</param>
    /// <returns></returns>
    public Color GetColor(int level)
    {
        string[] colorCodes = new string[] {
            "#f95d5d",//红
            "#ffaa00",//橙
            "#82d318",//绿
            "#00e1ff",//青
            "#5e8bfc",//蓝
            "#b96dfc",//紫
            "#ff4da2",//粉
            "#00ff97",//孔雀蓝
            "#ffe600",//土豪金
            "#ff6700",//仙桃橙
            "#ffffff",//白色
        };

        // Parsed once. Indices wrap every 11 levels, so level 1 and level 12 both get the first
        // color.
        if (colorList == null)
        {
            colorList = new Color[colorCodes.Length];
            for (int i = 0; i < colorCodes.Length; i++)
            {
                ColorUtility.TryParseHtmlString(colorCodes[i], out Color color);
                colorList[i] = color;
            }
        }
        level--;
        level = level % colorList.Length;
        if (level <= colorList.Length)
        {
            return colorList[level];
        }
        return Color.white;

    }

    public void CutBall(bool isSmokeBall)
    {
        // The replacement comes straight from the pool rather than through CubeManager.Create, so
        // it is not added to CubeManager's list here. It takes the same spawn spot as a normal
        // ball.
        cube.Recycle();
        if (isSmokeBall)
        {
            GameObject obj = ObjectPool.Instance.Spawn("Ball_Joker");
            cube = obj.GetComponent<Cube>();
            cube.SetSmokeBall();
            obj.transform.position = new Vector3(0, map1.origin.transform.position.y, 0);
        }
        else
        {
            GameObject obj = ObjectPool.Instance.Spawn("Ball_Shuffle");
            cube = obj.GetComponent<Cube>();
            cube.SetShuffleBall();
            obj.transform.position = new Vector3(0, map1.origin.transform.position.y, 0);
        }
    }


    /// <summary>
    /// 清除场景
    /// </summary>
    public void ClearMap()
    {
        // References are nulled so a later NextScene does not move a released map into map2.
        if (map1 != null)
        {
            ObjectPool.Instance.Unspawn(map1.gameObject);
            map1 = null;
        }
        if (map2 != null)
        {
            ObjectPool.Instance.Unspawn(map2.gameObject);
            map2 = null;
        }
    }

    /// <summary>
    /// 进入下一关
    /// </summary>
    public void NextLevel()
    {
        // Recycles the held ball, pauses, raises the saved level and builds the next scene below.
        // After 1.5 s MoveScene tweens the camera, and 2 s later StartLevel resumes play; both are
        // invoked by name.
        cube.Recycle();
        PauseGame();
        Singleton2<GameData>.Instance.AddLevel();
        NextScene(Singleton2<GameData>.Instance.PlayerInfo.Level);

        Invoke("MoveScene", 1.5f);

    }

    /// <summary>
    /// 创建新场景
    /// </summary>
    /// <param name="level"></param>
    public void NextScene(int level)
    {
        // Scene 2 sits at y −12.8 and scene 3 at −25.6, matching the camera's 12.8 step in
        // MoveScene. Every scene after the first opens its aisle.
        sceneCount++;
        map2 = map1;
        map1 = CreationScene().GetComponent<SceneObjItem>();
        map1.transform.position = new Vector3(0, (sceneCount - 1) * -12.8f, 0);
        if (sceneCount != 1)
        {
            map1.OpenUpAisle();
        }

        // Switches the drop guide to the new scene's indicator.
        indicate = map1.indicate;
        UpdateMap();
    }
    /// <summary>
    /// 两个场景切换
    /// </summary>
    public void MoveScene()
    {
        MoveCamera(Camera.main.transform.position + new Vector3(0, -12.8f, 0));
        Invoke("StartLevel", 2);
    }
    /// <summary>
    /// 进入下一关
    /// </summary>
    public void StartLevel()
    {
        // Runs once the camera tween has had its 2 s. Recycles balls left above the new scene,
        // closes its aisle, releases the old scene, unpauses and spawns the first ball.
        CleanLeakBall();
        map1.CloseUpAisle();
        if (map2 != null)
        {
            ObjectPool.Instance.Unspawn(map2.gameObject);
        }
        map2 = null;
        isPause = false;
        CreateCube(nextLevel = GetLevel());
    }

    /// <summary>
    /// 清除漏出去的小球
    /// </summary>
    public void CleanLeakBall()
    {
        // Iterates a copy, so the loop does not depend on whether Recycle changes CubeManager's
        // list.
        List<Cube> list = new List<Cube>(Singleton2<CubeManager>.Instance.GetCubeList());
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].transform.position.y > map1.origin.transform.position.y)
            {
                list[i].Recycle();
            }
        }
    }
    //刷新地图
    public void UpdateMap()
    {
        map1.SetLevel(Singleton2<GameData>.Instance.PlayerInfo.Level + 7);
    }
    /// <summary>
    /// 创建场景
    /// </summary>
    /// <returns></returns>
    public GameObject CreationScene()
    {
        return ObjectPool.Instance.Spawn("Changjing");
    }
    /// <summary>
    /// 切换场景中的视觉距离
    /// </summary>
    public void MoveCamera(Vector3 vector, bool isImmediately = false)
    {
        // DOTween moves the camera over 2 seconds, which MoveScene's 2 s delay waits out.
        // isImmediately sets the position in the same frame.
        if (!isImmediately)
        {
            Camera.main.transform.DOMove(vector, 2);
        }
        else
        {
            Camera.main.transform.position = vector;
        }
    }
    /// <summary>
    /// 上播
    /// </summary>
    public void ShakeUp()
    {
        // Pushes every registered ball upward with a force of 100 in the default force mode.
        List<Cube> cubeList = Singleton2<CubeManager>.Instance.GetCubeList();
        for (int i = 0; i < cubeList.Count; i++)
        {
            cubeList[i].rbody.AddForce(Vector3.up * 100);
        }
    }
}

/*
 * One scene section. SetLevel passes the level to its Planks gate. Opening the upper aisle shows
 * it and hides the wall and its sprite; closing does the reverse.
 */
using UnityEngine;

public class SceneObjItem : MonoBehaviour
{

    public Transform upAisle;
    public Transform upWall;
    public Transform upWallSprite;
    public Planks plank;
    public Transform origin;
    public Transform indicate;

    public void SetLevel(int level)
    {
        plank.SetLevel(level);
    }

    public void OpenUpAisle()
    {
        upAisle.gameObject.SetActive(true);
        upWall.gameObject.SetActive(false);
        upWallSprite.gameObject.SetActive(false);
    }

    public void CloseUpAisle()
    {
        upAisle.gameObject.SetActive(false);
        upWall.gameObject.SetActive(true);
        upWallSprite.gameObject.SetActive(true);
    }
}

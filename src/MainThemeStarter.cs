/*
 * On start, fades out all music, waits _delayBeforeStart seconds (1.5 by default) and then plays
 * the main theme; it also sets the normal cursor when a cursor controller exists.
 */
using UnityEngine;
using System.Collections;

public class MainThemeStarter : MonoBehaviour
{
    public float _delayBeforeStart = 1.5f;

    void Start()
    {
        StartCoroutine(StartThemeDelayed());
        if (CursorController.GetInstance() != null)
        {
            CursorController.GetInstance().ShowCursor(CursorController.CursorEvent.Normal, false);
        }
    }

    private IEnumerator StartThemeDelayed()
    {
        AtmoController.GetInstance().FadeAllMusic(false);
        yield return new WaitForSeconds(_delayBeforeStart);
        AtmoController.GetInstance().PlayMainTheme(true);
    }
}

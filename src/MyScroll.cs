/*
 * Snaps a horizontal ScrollRect to the nearest item after the user lets go, then turns on the dot
 * for the item closest to the world origin. ReleaseBoosters records where the drag stopped and
 * starts moveobj, which disables the ScrollRect while it moves scrollWrapper and enables it again
 * afterwards.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class MyScroll : MonoBehaviour {

    public ScrollRect scroll;
    public RectTransform scrollWrapper;
    public List<RectTransform> itms;
    public List<GameObject> dots;

    private Vector2 startPos;
    private Vector2 endPos;
    private bool isPress = false;
    private bool isMove = false;

    void Start()
    {
        startPos = scrollWrapper.anchoredPosition;
    }

    public void ReleaseBoosters()
    {
        isPress = false;
        endPos = scrollWrapper.anchoredPosition;
        StartCoroutine(moveobj());
    }

    public void OnValueChanged(Vector2 p)
    {
        // startPos is only overwritten while a snap is running.
        if (isMove)
        {
            startPos = p;
        }
    }

    public void PressScroll()
    {
        isPress = true;
    }

    private IEnumerator moveobj()
    {
        isMove = true;
        scroll.enabled = false;

        yield return new WaitForEndOfFrame();

        float dist = float.PositiveInfinity;

        float vec = 0;

        foreach (RectTransform r in itms)
        {
            // How far the content must move to bring each item to the centre, from where the drag
            // left it; the shortest wins, and vec holds which way to shift.
            Vector2 p = -(r.anchoredPosition + endPos);

            float val = Vector2.Distance(p, Vector2.zero);

            if (val < dist)
            {
                dist = val;

                // vec holds the direction of the shift for the nearest item found so far.
                if (p.x < 0)
                {
                    vec = 1;
                }
                else
                {
                    vec = -1;
                }
            }
        }

        float cof = 0;
        Vector2 startPosition = endPos;
        Vector2 endPosition = endPos;

        // For example, an item at x 300 with the drag stopped at x -250 gives p.x = -50, so vec is
        // 1, dist is 50, and the content ends at -300, where that item is centred.
        dist *= vec;

        endPosition.x -= dist;

        startPos = endPosition;

        while (cof < 1)
        {
            // Moves at 1500 units per second, so a 300-unit snap takes 0.2 seconds.
            cof += Time.deltaTime * 1500f / Mathf.Abs(dist);
            cof = Mathf.Min(1, cof);
            scrollWrapper.anchoredPosition = Vector2.Lerp(startPosition, endPosition, cof);
            yield return new WaitForEndOfFrame();
        }

        //set activate to dots
        int id = -1;
        float distItm = float.PositiveInfinity;

        for (int i = 0; i < itms.Count; i++)
        {
            // Picks the item nearest the world origin to decide which dot is lit.
            float v = Vector3.Distance(itms[i].position, Vector3.zero);

            if (v < distItm)
            {
                distItm = v;
                id = i;
            }
        }

        for (int i = 0; i < dots.Count; i++)
        {
            dots[i].SetActive(i == id);
        }

        scroll.enabled = true;
        isMove = false;

        yield return null;
    }
}

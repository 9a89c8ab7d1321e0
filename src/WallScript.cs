/*
 * Moves a wall sideways on start to sit just beyond the screen's right edge, scaled by pos.
 */
using UnityEngine;
using System;

[Serializable]
public class WallScript : MonoBehaviour
{
    public int pos;

    public virtual void Start()
    {
        // For example, a right edge at world x 3 gives x 4.5 for pos 1 and -4.5 for pos -1.
        float objX = (Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, 0, 0)).x + 1.5f) * pos;
        Vector3 position = transform.position;
        position.x = objX;
        transform.position = position;
        Debug.Log(transform.position.x);
    }

    public virtual void Update()
    {
    }
}

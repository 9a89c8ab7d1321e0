/*
 * Handles app-wide input: Esc quits, and two fingers landing together clear the board. Clearing
 * plays one shared sound, then tells every "Dice"-tagged object's ThrowDice to delete itself.
 */
using UnityEngine;
using System;

[Serializable]
public class CameraScript : MonoBehaviour
{
    public AudioClip deleteSound;
    public AudioClip deleteAllSound;
    public GameObject[] gameObjects;

    public virtual void Start()
    {
        Screen.sleepTimeout = -1;	//keeps the screen on
    }

    public virtual void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))       //Exit by pressing the Esc button.
        {
            Application.Quit();
        }

        if (Input.touchCount == 2)
        {
            Touch touch1 = Input.touches[0];
            Touch touch2 = Input.touches[1];

            // Both touches must begin in the same frame, so a second finger added later to an
            // existing touch does not clear the board.
            if (touch1.phase == TouchPhase.Began && touch2.phase == TouchPhase.Began)
            {
                deleteAllDice();
            }
        }
    }

    public virtual void playDeleteSound()
    {
        GetComponent<AudioSource>().PlayOneShot(deleteSound);
    }

    public virtual void deleteAllDice()
    {
        Debug.Log("Delete all");
        GetComponent<AudioSource>().PlayOneShot(deleteAllSound);
        gameObjects = GameObject.FindGameObjectsWithTag("Dice");
        for (int i = 0; i < gameObjects.Length; i++)
        {
            // False makes each die skip its own delete sound, so only the single clear-all sound
            // plays.
            gameObjects[i].GetComponent<ThrowDice>().deleteDice(false);
        }
    }
}

using UnityEngine;
using System;

[Serializable]
public class diceButtonHit : MonoBehaviour
{
    public GameObject diceToSpan;
    public AudioClip clickSound;

    public virtual void Start()
    {
    }

    public virtual void Update()
    {
    }

    public virtual void OnMouseDown() //when this button is pressed a new dice has to be spawned
    {
        // New dice appear level with the button on x, at a fixed height and depth.
        GameObject dice = UnityEngine.Object.Instantiate(diceToSpan, new Vector3(transform.position.x, 1.5f, -3.5f), Quaternion.identity);

        //each new dice has to be added to the board array for calculating the total score and it has to be related to the dice itself so it can be removed easily.
        //an array has to be resized and the new dice index written to that array

        System.Array.Resize<int>(ref GameObject.Find("ScoreText").GetComponent<Results>().diceOnBoard, GameObject.Find("ScoreText").GetComponent<Results>().diceOnBoard.Length + 1);
        dice.GetComponent<ThrowDice>().arrayPosition = GameObject.Find("ScoreText").GetComponent<Results>().diceOnBoard.Length - 1;

        GetComponent<AudioSource>().PlayOneShot(clickSound);
    }
}

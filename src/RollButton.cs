using UnityEngine;
using System;

[Serializable]
public class RollButton : MonoBehaviour
{
	public GameObject[] gameObjects;

    public virtual void Start()
    {
    }

    public virtual void Update()
    {
    }

    /// <summary>
    /// Every tagged die gets its own coroutine, run on this button, so all dice are shaken
    /// together.
    /// </summary>
    public virtual void ShakeDice()
    {        
        gameObjects = GameObject.FindGameObjectsWithTag("Dice");
        for (int i = 0; i < gameObjects.Length; i++)
        {
            StartCoroutine((gameObjects[i].GetComponent(typeof(ThrowDice)) as ThrowDice).shakeDice());
        }
    }
}

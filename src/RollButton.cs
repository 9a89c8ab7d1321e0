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
    /// Every tagged die runs its own coroutine, so all dice are shaken together and a die deleted
    /// during the shake stops with it.
    /// </summary>
    public virtual void ShakeDice()
    {        
        gameObjects = GameObject.FindGameObjectsWithTag("Dice");
        for (int i = 0; i < gameObjects.Length; i++)
        {
            gameObjects[i].GetComponent<ThrowDice>().StartCoroutine(gameObjects[i].GetComponent<ThrowDice>().shakeDice());
        }
    }
}

using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;

[Serializable]
public class Results : MonoBehaviour
{
    public Text text;
    /// <summary>
    /// One slot per spawned die: 0 means still moving, 1 to 6 is a face value, 110 marks a deleted
    /// die. Slots are never removed.
    /// </summary>
    public int[] diceOnBoard;
    public int totalresult; 

    public virtual void Start()
    {
        text = GetComponent<Text>();
        text.text = string.Empty;
    }

    /// <summary>
    /// Runs a fade coroutine every frame without stopping earlier ones; each exits once its alpha
    /// limit is reached.
    /// </summary>
    public virtual void Update()
    {
        calculateResults();

        if (totalresult > 0) 
        {
            text.text = totalresult.ToString();
            StartCoroutine(FadeIn());
        }
        else StartCoroutine(FadeOut());
    }

    /// <summary>
    /// Example: slots {3, 110, 5} give 8, and {3, 0, 5} give 0 because one die is still rolling.
    /// </summary>
    public virtual void calculateResults()
    {
        totalresult = 0;                                                //restart the results to 0 for recalculation

        foreach (int dice in diceOnBoard)
        {
            // The 110 of a deleted die is skipped so it never adds to the sum.
            if (dice < 101) totalresult += dice;                        //if there are no "not calculated" results [100+1], then total sum calculted above
            // A 0 slot holds the whole total at 0, which keeps the text hidden until every die has
            // stopped.
            if (dice == 0)                                              //if one of the dice is not ready, set the result back to 0
            {
                totalresult = 0;
                break;
            }
        }
    }

    public virtual IEnumerator FadeOut()
    {
        // At 0.1 alpha per second, a fade-out from 0.5 lasts about five seconds.
        while (text.color.a > 0.01f)
        {
            Color col = text.color;                                         //small helper variable and color value
            col.a -= 0.1f * Time.deltaTime;                                 //decrease the text opacity over time
            text.color = col;
            yield return null;
        }
    }
    
    public virtual IEnumerator FadeIn()
    {
        // Caps opacity at 0.5, reached at 0.05 alpha per second, about ten seconds from fully
        // transparent.
        while (text.color.a < 0.5f)
        {
            Color col = text.color;                                         //small helper variable and color value
            col.a += 0.1f * Time.deltaTime * 0.5f;                          //increase the text opacity over time
            text.color = col;
            yield return null;
        }
    }
}

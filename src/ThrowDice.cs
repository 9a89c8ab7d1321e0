using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Each die writes its own slot in Results.diceOnBoard at arrayPosition, which diceButtonHit sets
/// on spawn.
/// </summary>
[Serializable]
public class ThrowDice : MonoBehaviour
{
    public AudioClip[] sounds;
    public AudioClip clickSound;
    public AudioClip unfreezeSound;
    public AudioClip freezeSound;
    private bool longPressDetected;
    private bool newTouch;
    private float touchTime;
    private bool frozen;
    public bool scoreCheck;
    public int result;
    public bool deleted;
    public int arrayPosition;
    public float initialTime;
    public Vector3 torque;
    public Vector3 force; 
    public GameObject glowSprite; 
    public GameObject glowObject;  
    public float accelerometerUpdateInterval;
    public float lowPassKernelWidthInSeconds;
    public float shakeDetectionThreshold;
    private float lowPassFilterFactor;
    private Vector3 lowPassValue;
    private Vector3 acceleration;
    private Vector3 deltaAcceleration;

    public ThrowDice()
    {
        sounds = new AudioClip[6];
        accelerometerUpdateInterval = (1f / 60f);
        lowPassKernelWidthInSeconds = 1f;
        shakeDetectionThreshold = 1.5f;
        // With the defaults the filter moves 1/60 of the way toward each new reading per frame.
        lowPassFilterFactor = accelerometerUpdateInterval / lowPassKernelWidthInSeconds;
        lowPassValue = Vector3.zero;
    }

    public virtual void Start()
    {
        // Squared once so it compares directly with sqrMagnitude; with 1.5 the limit becomes 2.25.
        shakeDetectionThreshold *= shakeDetectionThreshold;
        // Seeding the filter with the current reading stops the first frame from looking like a
        // shake.
        lowPassValue = Input.acceleration;

        transform.rotation = UnityEngine.Random.rotation; //start from random position

        torque.x = UnityEngine.Random.Range(-500, 500); //initial torque around random axis
        torque.y = UnityEngine.Random.Range(-500, 500);
        torque.z = UnityEngine.Random.Range(-500, 500);
        GetComponent<Rigidbody>().AddTorque(torque);

        // Only x and z of the force are set below, so clearing y here leaves no stale torque value
        // in the field.
        torque.y = 0;

        force.x = UnityEngine.Random.Range(100, -100);	//initial force
        force.z = UnityEngine.Random.Range(250, 450);
        GetComponent<Rigidbody>().AddForce(force);
    }

    public virtual void FixedUpdate()
    {
    }

    public virtual void Update()
    {
        if (deleted == false)                                                                           //dont't change anything if dice is deleted
        {
            // A result is read only once per stop; scoreCheck is set again only after the die
            // moves faster than 0.2.
            if (GetComponent<Rigidbody>().velocity.magnitude < 0.2f && scoreCheck)
            {
                // A die still resting above height 4, such as one sitting on another, is not
                // scored.
                if (transform.position.y < 4)
                {
                    result = GetResult();
                    GameObject.Find("ScoreText").GetComponent<Results>().diceOnBoard[arrayPosition] = result; //send result to the results array
                    scoreCheck = false;
                }
            }
            if (GetComponent<Rigidbody>().velocity.magnitude > 0.2f)                                    //if any of the dice is moving, set the result to not show 
            {
                scoreCheck = true;                                                                      //not sending the final result until all dice stop
                GameObject.Find("ScoreText").GetComponent<Results>().diceOnBoard[arrayPosition] = 0;
                result = 0;
            }

            //read orientation and ditermin what to do
            acceleration = Input.acceleration;
            lowPassValue = Vector3.Lerp(lowPassValue, acceleration, lowPassFilterFactor);
            deltaAcceleration = acceleration - lowPassValue;

            // Every die reads the accelerometer itself, so one shake pushes all dice that are not
            // deleted.
            if (deltaAcceleration.sqrMagnitude >= shakeDetectionThreshold)
            {
                Debug.Log("Shake event detected at time " + Time.time + "force:" + deltaAcceleration); //log shake events

                // add forces and torques to rand all dice
                int forceX = UnityEngine.Random.Range(-200, 200);
                int forceY = UnityEngine.Random.Range(-200, 200);
                int forceZ = UnityEngine.Random.Range(-200, 200);
                GetComponent<Rigidbody>().AddForce(new Vector3(deltaAcceleration.y * forceY, deltaAcceleration.x * forceX, deltaAcceleration.y * forceZ));
                GetComponent<Rigidbody>().AddTorque(new Vector3(deltaAcceleration.y * forceY * 30, deltaAcceleration.x * forceX * 30, deltaAcceleration.y * forceZ * 30));
            }
        }
        // initialTime is left set when a press lasts two seconds or more, so a hold past one
        // second deletes the die while the finger is still down.
        if (initialTime > 0)
        {
            // Passes true so the single-delete sound plays.
            if (Time.time - initialTime > 1) deleteDice(true); // long press was detected, we delete the dice, false does not play sound
        }
    }


    public virtual void deleteDice(bool singleDice)
    {
        GameObject.Find("ScoreText").GetComponent<Results>().diceOnBoard[arrayPosition] = 110;            //uncalculated result for deleted dice [+100] + [110]
        deleted = true;                                                                                                     //stops Update from writing over the 110 before the dice is gone

        if (singleDice) GameObject.Find("Main Camera").GetComponent<CameraScript>().playDeleteSound();

        if (frozen) UnityEngine.Object.Destroy(glowObject);                                                                 //destroy the glow plane if frozen
        
        UnityEngine.Object.Destroy(gameObject);                                                                             //destroy dice
    }

    
	public virtual void OnMouseDown() //STARTS THE MOUSE PRESS
	{
        initialTime = Time.time;
	}
	
	public virtual void OnMouseUp() //ENDS THE MOUSE PRESS
	{
        // A release under two seconds counts as a tap and toggles freezing.
        if (Time.time - initialTime < 2)
        {
            Debug.Log("SHORT PRESS");
            initialTime = 0;
            freezeDice();
        }
	}

    public virtual void OnCollisionEnter() //ANY COLLISION EVENT
    {
        // The upper bound of Range is exclusive for ints, so 6 lets any of the six clips be picked.
        GetComponent<AudioSource>().PlayOneShot(sounds[UnityEngine.Random.Range(0, 6)]);
    }
	
	/// <summary>
	/// Each child is named after the face it marks; the child highest in world space gives the
	/// upward face.
	/// </summary>
	public virtual int GetResult() //GETS THE VALUE OF THE TOP FACE
	{
        // Starts at height 0, so a face marker below y 0 is never chosen and the result stays 0.
        int result = 0;
        float height = 0;
        foreach (Transform child in transform)
        {
            if (child.position.y > height)
            {
                result = UnityScript.Lang.UnityBuiltins.parseInt(child.name);
                height = child.position.y;
            }
        }
        Debug.Log(result);
        return result;
	}

    public virtual void freezeDice()
    {
        if (frozen)
        {
            frozen = false;
            GetComponent<AudioSource>().PlayOneShot(unfreezeSound);
            GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
            GetComponent<Renderer>().material.SetFloat("_EmissionLM", 0); //remove dice glow
            // Keeps the glow plane in step with the frozen flag, since deleteDice destroys it only
            // when frozen.
            UnityEngine.Object.Destroy(glowObject);
        }
        else
        {
            frozen = true;
            GetComponent<AudioSource>().PlayOneShot(freezeSound);
            GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
            // The glow plane sits at y 0.01, just above the table, under the die.
            glowObject = UnityEngine.Object.Instantiate(glowSprite, new Vector3(transform.position.x, 0.01f, transform.position.z), Quaternion.identity); //create the glow plane
            GetComponent<Renderer>().material.SetFloat("_EmissionLM", 0.2f);           //make dice glow
            glowObject.transform.Rotate(90, 0, 0);                                      //flip the glow plane to be flat on top
        }
    }

    public virtual IEnumerator shakeDice()
    {
        // The loop counter is also raised inside the body, so about eight pushes happen, 0.3 s
        // apart.
        for (int i = 0; i < 15; i++)
        {
            int rndX = UnityEngine.Random.Range(-500, 500);
            int rndY = UnityEngine.Random.Range(-500, 500);
            int rndZ = UnityEngine.Random.Range(-500, 500);
            GetComponent<Rigidbody>().AddForce(new Vector3(rndY, rndX, rndZ));
            GetComponent<Rigidbody>().AddTorque(new Vector3(rndY, rndX, rndZ));
            yield return new WaitForSeconds(0.3F);
            i++;
        }
    }
}

/*
 * A pillar with three states: on, off and waiting. ChangeState is its only way in. It shows the
 * matching child object, spawns effects and resizes the trigger sphere, and Awake starts it in
 * waiting. Going to off hides the on object at once. Half a second later, a coroutine plays the
 * sound, shows the off object and shrinks the collider.
 */
using UnityEngine;
using System.Collections;

public class CyberCollectible : MonoBehaviour {

    public enum CollectibleState
    {
        on,
        off,
        waiting
    }

    private int index;

    public GameObject offObject;
    public GameObject onObject;
    public GameObject waitingObject;
    public GameObject collectFX;
    public GameObject destroyPillarFX;
    public GameObject activateFX;

    /// <summary>
    /// These radii are used for the off and on states. The waiting state always uses 1.
    /// </summary>
    public float offRadius = 0.75f;
    public float onRadius = 2f;

    public SphereCollider sphereCollider;

    public AudioSet pillarSFX;

    private CollectibleState currentState;

    void Awake()
    {
        ChangeState(CollectibleState.waiting); //turn off all mesh pillars initially
    }

    public CollectibleState GetState
    {
        get { return currentState; }
    }

    public int CollectibleIndex
    {
        get { return index; }
        set { index = value; }
    }

    private IEnumerator TurnOff()
    {
        yield return new WaitForSeconds(0.5f);

        pillarSFX.Play(transform);
        
        onObject.SetActive(false);
        offObject.SetActive(true);
        waitingObject.SetActive(false);

        if(sphereCollider)
        {
            sphereCollider.radius = offRadius;
        }
    }

    public void ChangeState(CollectibleState state)
    {
        currentState = state;
        // Stopping by name works because TurnOff is started by name too. This cancels a pending
        // delayed switch to off, so a quick change after going off is not undone 0.5 s later.
        StopCoroutine("TurnOff");

        if (state == CollectibleState.on)
        {
            if (activateFX)
            {
                Instantiate(activateFX, onObject.transform.position, Quaternion.identity);
            }

            onObject.SetActive(true);
            offObject.SetActive(false); 
            waitingObject.SetActive(false);

            if (sphereCollider)
            {
                sphereCollider.radius = onRadius;               
            }
        }
        else if(state == CollectibleState.off)
        {            
            if (collectFX)
            {
                Instantiate(collectFX, onObject.transform.position, Quaternion.identity);
            }
            
            // During the 0.5 s delay, the off and waiting objects keep whatever state they had.
            // When coming from on, nothing is shown at all.
            onObject.SetActive(false);            
        
            StartCoroutine("TurnOff");
        }
        else if(state == CollectibleState.waiting)
        {
            onObject.SetActive(false);
            offObject.SetActive(false);
            waitingObject.SetActive(true);

            if (sphereCollider)
            {
                sphereCollider.radius = 1f;
            }
        }
    }
}

/*
 * Destroys its own GameObject about 180 seconds after Start unless CancelDelete has been set. A
 * coroutine adds one to UsedTime each second until it reaches WaitSecondes.
 */
using UnityEngine;
using System.Collections;

public class DoAutoDestroy : MonoBehaviour {

    int UsedTime;
    private bool isCancel;
    /// <summary>
    /// The setter only ever sets the flag to true, so assigning false has no effect and a cancel
    /// cannot be undone.
    /// </summary>
    public bool CancelDelete{ get{ return isCancel; } set{if(value)isCancel = true;} }
   int  WaitSecondes = 180;

    void Start()
    {
        StartCoroutine("StarCountingDown");
    }
    void Update()
    {

    }

   

    IEnumerator StarCountingDown()
    {
        while (WaitSecondes - UsedTime > 0)
        {
            UsedTime++;
            
            
            yield return new WaitForSeconds(1);
        }

        // The flag is read only once, after the countdown ends, so setting it at any time before
        // then keeps the object alive.
        if(!isCancel)
           Destroy(gameObject);
        yield return null;
    }


    
    
}

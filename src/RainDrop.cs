/*
 * Drives one raindrop made of several child sprites that fade, drift and finally switch off. Show
 * scales the drop, restarts its lifetime and scatters the children; each update counts the
 * lifetime down, re-rolls speeds from the ParentMgr ranges every DropInterValTime seconds, then
 * writes fade and movement; a trigger contact is reported to ParentMgr.Hit.
 */
using UnityEngine;

public class RainDrop : MonoBehaviour {

    public WindowRainMgr ParentMgr;
    public SpriteRenderer[] Child;
    float   BaseActiveTime     = 3.0f ; 
    public float ActiveTime;
    public float InterValTime;
    
   float    BaseDistParam = 160.0f; 
   float ActivePer = 1.0f;
    float   SpeedX;
    float   SpeedY; 

    Color Col = new Color( 0.25f , 0.25f , 0.25f , 1.0f );

    public void Show( float active_time , float speed_y , float sc )
    {
        transform.localScale = new Vector3(sc, sc, sc);

        SpeedY       = speed_y;
        // Kept alongside ActiveTime so UpdateRainDrop can divide the two into a 0 to 1 fade
        // factor.
        BaseActiveTime = active_time;
        ActiveTime   = active_time;
        ActivePer    = 1.0f;
        gameObject.SetActive( true ) ;

        for (int i = 0; i < Child.Length; i++)
        {
            Child[i].material.SetColor("_Color", Col);
            Child[i].material.SetFloat("_BumpAmt", BaseDistParam);
            // Children are scattered within plus or minus 3 on x and y, stepped 0.1 back on z per
            // index, and stretched by a random 0.8 to 1.2.
            Child[i].transform.localPosition = new Vector3( Random.Range( -3.0f  , 3.0f) , Random.Range(-3.0f, 3.0f), 0.0f - i * 0.1f) ;
            Child[i].transform.localScale    = new Vector3( Random.Range( 0.8f , 1.2f ) , Random.Range( 0.8f , 1.2f ) , 1.0f ) ;

        }

    }


    void    UpdateRainDrop( float update_time )
    {
        // A drop whose ActiveTime is already zero or less skips the countdown and is not
        // deactivated here.
        if( ActiveTime > 0.0f )
        {
            ActiveTime -= cGameMgr.Instance.DeltaTime;
            if( ActiveTime <= 0.0f )
            {
                gameObject.SetActive( false ) ;
                return;
            }
        }
        // Example: a lifetime of 3 with 1.5 left gives 0.5, so alpha becomes 0.5 and _BumpAmt 80.
        ActivePer = ActiveTime / BaseActiveTime ;
        InterValTime += cGameMgr.Instance.DeltaTime;
        if( InterValTime >= ParentMgr.DropInterValTime )
        {
            InterValUpdate(); 
        }
        UpdateTrans();

    }
    void    InterValUpdate(  )
    {
        // Subtracting the interval instead of zeroing keeps the overshoot, so the re-rolls stay on
        // the interval's rhythm.
        InterValTime -= ParentMgr.DropInterValTime;
        SpeedY = Random.Range(ParentMgr.SpeedMinY, ParentMgr.SpeedMaxY);
        // Horizontal speed is a factor of the new vertical one: SpeedY 2 with a factor of 0.5
        // gives SpeedX 1.
        SpeedX = Random.Range(ParentMgr.SpeedMinX, ParentMgr.SpeedMaxX) * (SpeedY ) ;
    }
    void    UpdateTrans()
    {
        Col.a = ActivePer;
        for (int i = 0; i < Child.Length; i++)
        {
            Child[i].material.SetColor("_Color", Col);
            Child[i].material.SetFloat("_BumpAmt", BaseDistParam * ActivePer );
            // Children also slide down inside the parent, so they descend faster than the drop
            // itself.
            Child[i].transform.localPosition -=   transform.up * SpeedY * Time.deltaTime ;
        }
        transform.localPosition += transform.right * SpeedX * Time.deltaTime;
        transform.localPosition -= transform.up * SpeedY * Time.deltaTime; 
    }

    /// <summary>
    /// Passes the whole GameObject, not the collider, to ParentMgr.Hit.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        ParentMgr.Hit(gameObject);
    }

}

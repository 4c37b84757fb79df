/*
 * Turns a single-finger tap on the world map into an action on whatever the main camera's ray
 * hits: a monster opens the catch screen, an NPC the fight screen, an ad its reward ad, and a box
 * the treasure-hunter screen. Each needs the object within 50 units of the avatar, otherwise a Too
 * Far label is shown.
 */
using UnityEngine;
using XHFrameWork;
using Beltera;


public class WorldEventHandler : MonoBehaviour {

    Transform AvatarTrans;
    void Start()
    {
        // Looked up by absolute path at the scene root; IsOutOfTouchRange measures against it.
        AvatarTrans = transform.Find("/Avatar");
    }

    void Update()
    {
        int touchCount = Input.touchCount;
        if (touchCount == 1)
        {
            // Acts when the only touch on screen ends with a tap count of one.
            if (Input.GetTouch(0).phase == TouchPhase.Ended && Input.touches[0].tapCount == 1)
            {
                ClickCheck();
            }
        }
    }

    public void ClickCheck()
    {
        // Taps are ignored while events are blocked, when a screen other than the main one is up,
        // or while the task camera is active.
        if (EventManager.BlockEventRecive)
        {
            return;
        }

        if (Singleton<UIManager>.Instance.CurrentUI != EnumUIType.MainUI)
            return;
        if (TaskCameraMovement.mcamera != null && TaskCameraMovement.mcamera.isActiveAndEnabled) return;
        
        RaycastHit hit;
        // The ray uses Input.mousePosition, not the touch position read in Update.
        var ray = Camera.main.ScreenPointToRay(Input.mousePosition);

        if (Physics.Raycast(ray, out hit, 800f))
        {
            switch (hit.collider.tag)
            {
                // click the monster shows the catch pet ui
                case "Monster":
                    if (!IsOutOfTouchRange(hit.collider.gameObject.transform.position))
                    {
                        // Opening the catch screen passes the monster object, then sets
                        // CancelDelete on its DoAutoDestroy, if it has one.
                        Singleton<UIManager>.Instance.OpenUI(EnumUIType.CaughtPetUI, hit.collider.gameObject);
                        DoAutoDestroy autoDestroy = hit.collider.gameObject.GetComponent<DoAutoDestroy>();
                        if (autoDestroy != null)
                        {
                            autoDestroy.CancelDelete = true;
                        }
                    }
                    else
                    {
                        Singleton<UIManager>.Instance.ShowLabelWarning("Too Far", default(Color));
                    }                    
                    break;
                case "NPC":
                    if (!IsOutOfTouchRange(hit.collider.gameObject.transform.position))
                    {
                        var player = Singleton<GameManger>.Instance.ThePlayer;
                        // Only when mon1, mon2 and mon3 are all -1 does the blue warning replace
                        // the fight.
                        if (player.mon1 == -1 && player.mon2 == -1 && player.mon3 == -1)
                        {
                            DDOLSingleton<WarningWindowManager>.Instance.ShowMesasgeBox(new WarningMessage(WarningMessage.MessageEnumType.BlueWarning,
                                "Sorry",
                                "You must have at least one beltera to fight",
                                string.Empty,
                                string.Empty), null, null);
                        }
                        else
                        {
                            Singleton<UIManager>.Instance.OpenUI(EnumUIType.FightUI, hit.collider.gameObject);                            
                        }                        
                    }
                    else
                    {
                        Singleton<UIManager>.Instance.ShowLabelWarning("Too Far", default(Color));
                    }                    
                    break;
                case "Ad":
                    if (!IsOutOfTouchRange(hit.collider.gameObject.transform.position))
                    {
                        MapObjectComponent adcomp = hit.collider.gameObject.GetComponent<MapObjectComponent>();
                        // The ad object is removed from the map before the ad is shown for its
                        // mapid.
                        Singleton<GameManger>.Instance.RemoveMapObject(MapObjectType.Ad, adcomp.mapid);
                        AdManager.Instance.ShowAd(AdRwardType.AdMoveBox, adcomp.mapid);
                    }
                    else
                    {
                        Singleton<UIManager>.Instance.ShowLabelWarning("Too Far", default(Color));
                    }                    
                    break;
                case "Box":
                    if (!IsOutOfTouchRange(hit.collider.gameObject.transform.position))
                    {
                        // The tapped box object is passed as a UI parameter;
                        // TreasureHunterUIView.SetUI reads its mapid from it.
                        Singleton<UIManager>.Instance.OpenUI(EnumUIType.TreasureHunterUI, hit.collider.gameObject);
                    }
                    else
                    {
                        Singleton<UIManager>.Instance.ShowLabelWarning("Too Far", default(Color));
                    }                    
                    break;
            }
        }

    }


    //fix warpping bug, check pet pos and player pos;
    public bool IsOutOfTouchRange(Vector3 pos)
    {
        // Strictly greater than 50 is out of range, so an object exactly 50 units away still
        // counts as in reach.
        if (Vector3.Distance(pos, AvatarTrans.position) > 50)
        {
            return true;
        }
        else
            return false;
    }
}

/*
 * Drives a paged world-map selector. Each map from WorldMapDataManager becomes a prefab item under
 * pageGrid, and UserModel.currentWorldMap (1-based) tracks which item is centred. Enabling the
 * object schedules a rebuild for the end of the frame and subscribes to ON_WORLD_OPEN. The arrow
 * buttons and the scroll view's movement callbacks change the current world, then refresh the
 * arrows and the star label. The start click either opens the main_logic panel for an opened world
 * or begins unlocking the next one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MainWorldController : MonoBehaviour {
    public GameObject pagePanel;
    public GameObject pageGrid;
    public GameObject scrollView;
    public GameObject starLabel;
    public GameObject leftButton;
    public GameObject rightButton;
    public GameObject configButton;

    /// <summary>
    /// World ID copied from UserModel.currentWorldMap in OnEnable and read only by OnConfigClick.
    /// </summary>
    private int currMap;
    private List<WorldMapData> maps;
    /// <summary>
    /// One item per map, in map order, so world N sits at index N-1; initMap clears and refills it.
    /// </summary>
    private List<GameObject> mapItems=new List<GameObject>();
     	
     	void Start () {
            // OnStartClick's optional GameObject parameter lets it serve both as this click
            // delegate and as a plain call from initMap.
            UIEventListener.Get(scrollView).onClick = OnStartClick;
            UIEventListener.Get(leftButton).onClick = OnLeftClick;
            UIEventListener.Get(rightButton).onClick = OnRightClick;
            UIEventListener.Get(configButton).onClick = OnConfigClick;
            // Both callbacks re-derive the current world from what the panel shows, once during
            // momentum and again when scrolling stops.
            pagePanel.GetComponent<UIScrollView>().onMomentumMove = moveScrollVew;
            pagePanel.GetComponent<UIScrollView>().onStoppedMoving = moveScrollVew;
     	}

    void OnEnable() {
        currMap = UserModel.currentWorldMap;
        updateMap();
        // Paired with the removal in OnDisable, so each enable cycle adds one registration and
        // removes it again.
        EventDispatcher.Instance().addEventListener(ModuleEvent.ON_WORLD_OPEN, OnWorldOpen);                
    }

    void OnDisable() {
        EventDispatcher.Instance().removeEventListener(ModuleEvent.ON_WORLD_OPEN, OnWorldOpen);        
    }

    private void OnLeftClick(GameObject button) {
        // Clamped to 1, so the first world is the lowest reachable.
        UserModel.currentWorldMap --;
        if (UserModel.currentWorldMap<1) {
            UserModel.currentWorldMap = 1;
        }
        OnChangeMap();
     }

    private void OnRightClick(GameObject button) {
        // Clamped to maps.Count; maps is only set by initMap, so this handler relies on initMap
        // having run.
        UserModel.currentWorldMap ++;
        if (UserModel.currentWorldMap>maps.Count) {
            UserModel.currentWorldMap = maps.Count;
        }
        OnChangeMap();
    }

    private void OnChangeMap() {        
        // The left arrow hides on world 1 and the right arrow hides on the last world.
        leftButton.SetActive(UserModel.currentWorldMap!=1);
        rightButton.SetActive(UserModel.currentWorldMap<maps.Count);       
        // World IDs are 1-based and mapItems is 0-based, hence the -1.
        pageGrid.GetComponent<UICenterOnChild>().CenterOn(mapItems[UserModel.currentWorldMap-1].transform);
        WorldMapData currWorldMap=WorldMapDataManager.GetData(UserModel.currentWorldMap);
        // Shows earned stars over three per level in the world's range; e.g. frist 11 and last 20
        // give 10 levels, so the label reads stars/30.
        starLabel.GetComponent<UILabel>().text=WorldMapDataManager.GetStarByWorldMap(UserModel.currentWorldMap)+"/"+(currWorldMap.last-currWorldMap.frist+1)*3;
    }

    private void OnConfigClick(GameObject button) {
        MusicManager.instObj.PlaySound("sound/button",true);
        // Acts only when the saved world is at most the highest opened world; otherwise the click
        // just plays the sound.
        if (currMap<=UserModel.OpenWorldID) {
            UserModel.currentWorldMap = currMap;
            OpenPanelEvent e=new OpenPanelEvent();
            e.eventName = ModuleEvent.OPEN_PANEL;
            e.path="main_logic";
            e.isChche=true;
            EventDispatcher.Instance().DispatchEvent<OpenPanelEvent>(e);  
        }    
    }

    private void updateMap() {
        StartCoroutine(delayUpdateMap());
    }


    IEnumerator delayUpdateMap() {
        // initMap runs at the end of the frame in which the object was enabled, not inside
        // OnEnable itself.
        yield return new WaitForEndOfFrame();
        initMap();
    }

    private void OnWorldOpen(EventBase e) {
        // The newly opened world's item is at index OpenWorldID-1; its lock mask is hidden and the
        // maplock2 animation plays on its unlockmap child.
        GameObject item=mapItems[UserModel.OpenWorldID-1];
        item.transform.Find("caimask").gameObject.SetActive(false);
        item.transform.Find("panel").Find("unlockmap").gameObject.SetActive(true);
        item.transform.Find("panel").Find("unlockmap").GetComponent<Animator>().Play("maplock2");
    }

      private void initMap() {
          maps=WorldMapDataManager.GetMaps();
          int count=pageGrid.transform.childCount;
          // DestroyImmediate detaches the child at once, so index 0 always holds the next
          // remaining child; the count is read before the loop because childCount shrinks.
          for(int i=0;i<count;i++) {
                DestroyImmediate(pageGrid.transform.GetChild(0).gameObject);  
          }
          mapItems.Clear();
          for(int i=0;i<maps.Count;i++) {
            GameObject item=ResourceManager.inst.InstantiatePrefab("gui/checkpoint01", pageGrid.transform);
            item.transform.Find("cai").GetComponent<UISprite>().spriteName=maps[i].food;
            item.transform.Find("place").GetComponent<UILabel>().text=maps[i].name;            
            // Item i shows world i+1 and stays masked while OpenWorldID <= i; e.g. with
            // OpenWorldID 3, items 0-2 are open and items from 3 on are masked.
            item.transform.Find("caimask").gameObject.SetActive(UserModel.OpenWorldID<=i);
            item.transform.Find("caimask").GetComponent<UISprite>().spriteName=maps[i].food;
            item.transform.Find("panel").Find("unlockmap").gameObject.SetActive(UserModel.OpenWorldID<=i);
            // Only the second item can show the hand, and only when world 2 can be unlocked.
            if (i==1 && WorldMapDataManager.CanUnlock(i+1)) {
                item.transform.Find("hand").gameObject.SetActive(true);
            } else {
                item.transform.Find("hand").gameObject.SetActive(false);
            }
            mapItems.Add(item);
          }
          // Lays out the grid after all items are added, so the CenterOn calls below work on final
          // positions.
          pageGrid.GetComponent<UIGrid>().Reposition(); 
          // When the world after the highest opened one can be unlocked, the view centres on that
          // world instead of the saved one; mapItems[OpenWorldID] is its item.
          if (WorldMapDataManager.CanUnlock(UserModel.OpenWorldID+1)) {
            
            if (GameController.isShowWorldUnlock) {
                GameController.isShowWorldUnlock=false;
            }
    
            pageGrid.GetComponent<UICenterOnChild>().CenterOn(mapItems[UserModel.OpenWorldID].transform);
            UserModel.currentWorldMap =UserModel.OpenWorldID+1;
            // A non-null param must be a boxed bool; true starts the unlock flow at once through
            // OnStartClick.
            object param=GetComponent<AppParams>().param;
            if (param!=null && (bool)param) {
                OnStartClick();
            }
          }else {
            pageGrid.GetComponent<UICenterOnChild>().CenterOn(mapItems[UserModel.currentWorldMap-1].transform);
          }
            
          leftButton.SetActive(UserModel.currentWorldMap!=1);
          rightButton.SetActive(UserModel.currentWorldMap<maps.Count);   
          WorldMapData currWorldMap=WorldMapDataManager.GetData(UserModel.currentWorldMap);
          starLabel.GetComponent<UILabel>().text=WorldMapDataManager.GetStarByWorldMap(UserModel.currentWorldMap)+"/"+(currWorldMap.last-currWorldMap.frist+1)*3;
      }

    private void MoveToUnlockWorld() {
        pageGrid.GetComponent<UICenterOnChild>().CenterOn(mapItems[UserModel.OpenWorldID].transform);
    }

    public void OnSetClick() {
        OpenPanelEvent e=new OpenPanelEvent();
            e.eventName = ModuleEvent.OPEN_PANEL;
            e.path="main_set";
            EventDispatcher.Instance().DispatchEvent<OpenPanelEvent>(e);
     }


    public void OnStartClick(GameObject scroll=null) {
        MusicManager.instObj.PlaySound("sound/button",true);
        // A world beyond the highest opened one takes the unlock path: the mapunlock prefab opens
        // under the UIRoot and this item's hand hint is hidden, or notice 15 appears when
        // CanUnlock is false.
        if (UserModel.OpenWorldID<UserModel.currentWorldMap) {
            if (WorldMapDataManager.CanUnlock(UserModel.currentWorldMap)) {
                UIRoot root=GameObject.FindObjectOfType<UIRoot>();
                ResourceManager.inst.InstantiatePrefab("gui/mapunlock", root.transform);                
                mapItems[UserModel.currentWorldMap-1].transform.Find("hand").gameObject.SetActive(false);
            } else {
                PopManager.showNotice(15);
            }
        }else {
            // An opened world opens main_logic with isChche set, the same request OnConfigClick
            // sends.
            OpenPanelEvent e=new OpenPanelEvent();
            e.eventName = ModuleEvent.OPEN_PANEL;
            e.path="main_logic";
            e.isChche=true;
            EventDispatcher.Instance().DispatchEvent<OpenPanelEvent>(e);
        }
    }

    private void moveScrollVew() {
        // Keeps the current world while its sprite is visible; otherwise the first child whose
        // sprite the panel shows becomes current, e.g. a visible child 2 makes world 3 current.
        UISprite item=pageGrid.transform.GetChild(UserModel.currentWorldMap-1).Find("cai").GetComponent<UISprite>();
        if (!pagePanel.GetComponent<UIPanel>().IsVisible(item)) {
            int count=pageGrid.transform.childCount;
            for(int i=0;i<count;i++) {
            item=pageGrid.transform.GetChild(i).Find("cai").GetComponent<UISprite>();
            if (pagePanel.GetComponent<UIPanel>().IsVisible(item)) {
                        UserModel.currentWorldMap = i+1;
                        break;
                }
            }
        }
        leftButton.SetActive(UserModel.currentWorldMap!=1);
          rightButton.SetActive(UserModel.currentWorldMap<maps.Count);   
          WorldMapData currWorldMap=WorldMapDataManager.GetData(UserModel.currentWorldMap);
          starLabel.GetComponent<UILabel>().text=WorldMapDataManager.GetStarByWorldMap(UserModel.currentWorldMap)+"/"+(currWorldMap.last-currWorldMap.frist+1)*3;
        
    }

    	void OnDestroy() {
    	}
    	
         void Update() {
             
          }        
    }

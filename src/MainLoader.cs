using UnityEngine;

public class MainLoader : MonoBehaviour {
	
	public Camera uiCamera;

	// Use this for initialization
	void Start () {
        /* 主世界地图 */
        GameObject mainMap = ResourceManager.inst.InstantiatePrefab("gui/main_map", transform.parent, null);
        // Uniform scale of 45/32 = 1.40625 on all axes.
        mainMap.transform.localScale = new Vector3(45.0f / 32, 45.0f / 32, 45.0f / 32);
        /* 关卡 */
        ResourceManager.inst.InstantiatePrefab("gui/main_logic", transform.parent, null);
	}

	// Update is called once per frame
	void Update () {
	}


}

using UnityEngine;

/// <summary>
/// Keeps the level-entry and tutorial views alive across scene loads. Each open re-parents the view
/// under the first UIRoot.
/// </summary>
public class CacheGUI:MonoBehaviour
{
	private void Awake()
	{
		CacheGUI.inst = this;
	}

	private void Start()
	{
		Object.DontDestroyOnLoad(base.gameObject);
	}

	private void Update()
	{
	}

	/// <summary>
	/// Hides a view by parking it under this object rather than destroying it, so the next open
	/// reuses the same instance.
	/// </summary>
	public void Recycle(GameObject obj)
	{
		obj.transform.parent = base.transform;
		if (obj == this.mGuidView)
		{
			Transform stagePanel = CacheGUI.inst.guidView.transform.Find("StagePanel");
			Transform backPanel = this.mGuidView.transform.Find("BackPanel");
			int childCount = stagePanel.childCount;
			// Empties the tutorial stage panel so a reused view starts without the previous
			// stage's content. Destroy is deferred, so each child is taken by its own index.
			for (int i = 0; i < childCount; i++)
			{
				Object.Destroy(stagePanel.GetChild(i).gameObject);
			}
			// Drops the back panel's clipping so the next tutorial opens unclipped.
			backPanel.GetComponent<UIPanel>().clipping = UIDrawCall.Clipping.None;
		}
		obj.SetActive(false);
	}

	public void CloseLevel(Transform obj)
	{
		this.Recycle(obj.gameObject);
	}

	public void OpenLevel(object param = null)
	{
		// With no UIRoot there is no parent to attach to, so nothing opens.
		if (UIRoot.list.Count != 0)
		{
			if (this.mEnterLevel == null)
			{
				this.mEnterLevel = ResourceManager.inst.InstantiatePrefab("gui/main_begin", UIRoot.list[0].transform, null);
				Object.DontDestroyOnLoad(this.mEnterLevel);
			}
			else
			{
				this.mEnterLevel.transform.parent = UIRoot.list[0].transform;
			}
			// A null param clears any value left on AppParams by an earlier open.
			if (param != null)
			{
				AppParams appParams = this.mEnterLevel.GetComponent<AppParams>();
				if (appParams == null)
				{
					appParams = this.mEnterLevel.AddComponent<AppParams>();
				}
				appParams.param = param;
			}
			else
			{
				AppParams appParams = this.mEnterLevel.GetComponent<AppParams>();
				if (appParams != null)
				{
					appParams.param = null;
				}
			}
			this.mEnterLevel.SetActive(true);
		}
	}

	public GameObject guidView
	{
		// Reading this opens and activates the tutorial view when none exists yet.
		get
		{
			if (this.mGuidView == null)
			{
				this.OpenGuid();
			}
			return this.mGuidView;
		}
	}

	/// <summary>
	/// The tutorial view while it is shown, else null. GameObject.Find("gui/Newguide") cannot stand for this: Find reads
	/// the '/' of the view's name as a path.
	/// </summary>
	public GameObject shownGuid
	{
		get { return this.mGuidView != null && this.mGuidView.activeInHierarchy ? this.mGuidView : null; }
	}

	public void OpenGuid()
	{
		if (UIRoot.list.Count != 0)
		{
			if (this.mGuidView == null)
			{
				this.mGuidView = ResourceManager.inst.InstantiatePrefab("gui/Newguide", UIRoot.list[0].transform, null);
				Object.DontDestroyOnLoad(this.mGuidView);
			}
			else
			{
				this.mGuidView.transform.parent = UIRoot.list[0].transform;
			}
			this.mGuidView.SetActive(true);
		}
	}

	public void CloseGuid()
	{
		if (this.mGuidView != null)
		{
			this.Recycle(this.mGuidView);
		}
	}

	public static CacheGUI inst;

	private GameObject mEnterLevel;

	private GameObject mGuidView;
}

/// <summary>
/// Component whose ClickUpdate opens the URL returned by ResourceManager.inst.GetUpdateURL.
/// </summary>
public class CheckUpdate:UnityEngine.MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}

	public void ClickUpdate()
	{
		UnityEngine.Application.OpenURL(ResourceManager.inst.GetUpdateURL());
	}
}

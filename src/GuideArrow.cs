using UnityEngine;

/// <summary>
/// The aiming guide shown on the stone for the first rounds; once ended it stays hidden until the
/// guide logic is started again.
/// </summary>
public class GuideArrow : MonoBehaviour
{
	private bool ended = false;

	public void UpdateGuide(int zoneNum)
	{
		gameObject.SetActive(!ended);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void EndGuide()
	{
		ended = true;
	}

	public void InitiateGuideLogic()
	{
		ended = false;
	}
}

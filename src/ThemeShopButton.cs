/*
 * Shows the applied marker, or failing that the purchased marker, for one theme button. Either
 * marker may be left unassigned, and Setting never hides one.
 */
using UnityEngine;

public class ThemeShopButton : MonoBehaviour 
{
	public GameObject purchasedObj;
	public GameObject appliedObj;
	public ShopPopup shopPopup;

	public void Setting( bool applied, bool purchased )
	{
		if( applied && appliedObj != null )
		{
			appliedObj.SetActive( true );
		}
		else if( purchased && purchasedObj != null )
		{
			purchasedObj.SetActive( true );
		}
	}

	public void OnClick()
	{
	}
}

/*
 * On Start, shows a one-time popup with an OK button that tells the player their star coin count,
 * unless PrefUtil reports ammunition already loaded.
 */
using System;
using UnityEngine;

// message in game controll guide menu scene
public class GuideMessage : MonoBehaviour
{
	public MessagePanel messagePanel;

	void Start()
	{
		ShowLoadAmmunitionMessage();
	}

	private void ShowLoadAmmunitionMessage()
	{
		if( PrefUtil.GetInstance().OnceLoadAmmunition() )
		{
			return;
		}
		int starCoin = PrefUtil.GetInstance().GetTotalPoint();
		String desc = LocalizationManager.instance.GetLocalizedText("use_starcoin", "You have ### star coins. \n Load ammunition with your star coin\nand prepare for a battle.");
		// The ### placeholder becomes the coin count; for example, 250 coins gives "You have 250
		// star coins."
		desc = desc.Replace( "###", starCoin.ToString() );
		String okText = LocalizationManager.instance.GetLocalizedText( "ok", "Ok" );
		MessagePanel.Builder builder = messagePanel.GetBuilder();
		builder.SetPositiveButton( okText, null ).SetMessage( desc ).Show();
	}
}

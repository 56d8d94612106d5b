/*
 * Shows one row of the main rank list: the constructor parents the given object and finds its
 * labels, and SetData fills them from a MainRankData.
 */
using UnityEngine;
/// <summary>
/// 排行榜面板按面板(主界面排行榜)
/// </summary>
public class MainRankItem : ItemView
{
	private UILabel lblIndex;
	private UILabel lblName;
	private UISprite lblImg;

	private Color defaultColor;

	private bool bUser;
	public MainRankItem(Transform parent, GameObject go,bool bUserInfoItem)
	{
		this.transform = go.transform;
		this.transform.parent = parent;
		
		FillNameData(transform);
		
		lblIndex = FindComponent<UILabel>("lblIndex");
		lblName = FindComponent<UILabel>("lblName");

		lblImg = FindComponent<UISprite>("lblImg");


		defaultColor = lblIndex.color;
		bUser = bUserInfoItem;
	}

	
	public void SetData(MainRankData data)
	{
		if (data == null)
			return;

		// Ranks above 3 show the number; rank 3 or lower shows a sprite named from it, so rank 2
		// uses "rank2".
		if(data.rank>3){
			NGUITools.SetActive(lblIndex,true);
			NGUITools.SetActive(lblImg,false);
		}else{
			NGUITools.SetActive(lblIndex,false);
			NGUITools.SetActive(lblImg,true);
			lblImg.spriteName = "rank"+data.rank;
		}
		// The player's own row is always tinted; otherwise only rank 1 is tinted, in a different
		// color.
		if (bUser)
		{
			lblName.text = ColorUtils.GetColorStr(data.name.ToString(),"[1fcd5c]");
			lblIndex.text = ColorUtils.GetColorStr(data.rank.ToString(),"[1fcd5c]");
		}
		else
		{
			if(data.rank==1){
				lblName.text = ColorUtils.GetColorStr(data.name.ToString(),"[eb0546]");
				lblIndex.text = ColorUtils.GetColorStr(data.rank.ToString(),"[eb0546]");
			}else{
				lblName.text =data.name.ToString();
				lblIndex.text =data.rank.ToString();
			}
		}
	}
	
	
}

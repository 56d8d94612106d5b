/*
 * Shows two best-player records, today's and all-time, each as a name and a mass text taken from
 * RankModel. Opening the view sends a best-record query and fills the labels, and the three
 * buttons show a notice, start a quick login or close the view.
 */
using Com.Net;
using Com.Data;

public class BestView : BaseView<BestView>
{
	#region define

	private UILabel todayBest;
	private UILabel todayBestMass;
	private UILabel storyBest;
	private UILabel storyBestMass;

	private Button btnRank;
	private Button btnBeoand;
	private UIButton btnClose;

	#endregion

	#region function
	public override string prefabName
	{
		get
		{
			return "BestView";
		}
	}

	public override bool isFullUI
	{
		get
		{
			return false;
		}
	}

	public virtual bool isMutexUI
	{
		get
		{
			return true;
		}
	}

	public override ViewType viewType
	{
		get
		{
			return ViewType.NormalView;
		}
	}

	public override ViewLayer layerType
	{
		get
		{
			return ViewLayer.TopUI;
		}
	}

	protected override void Init()
	{
		base.Init();
		todayBest = this.FindComponent<UILabel>("lbltodaybest");
		todayBestMass = this.FindComponent<UILabel>("lbltodaymass");
		storyBest = this.FindComponent<UILabel>("lblstorybest");
		storyBestMass = this.FindComponent<UILabel>("lblstorymass");
		btnRank = this.FindComponent<Button>("RankBtn");
		btnRank.onClick += ClickBtnRank;
		btnBeoand = this.FindComponent<Button>("BeyondBtn");
		btnBeoand.onClick += ClickBtnBeyond;
		btnClose = this.FindComponent<UIButton>("CloseBtn");
		EventDelegate.Add(btnClose.onClick, ClosePanel);
	}

	private void ClosePanel()
	{
		this.CloseView();
	}

	private void ClickBtnRank(UnityEngine.GameObject go)
	{
		// Only shows a two-second middle notice through NotifyView's default duration; nothing
		// else happens.
		NotifyView.Instance.ShowMiddleAutoClose("暂未开放");
	}

	private void ClickBtnBeyond(UnityEngine.GameObject go)
	{
		LoginView.Instance.QuickLogin();
	}

	/// <summary>
	/// Shows whatever names and weights RankModel holds when called, converting each weight to mass
	/// text.
	/// </summary>
	public void UpdateShow()
	{
		todayBest.text = RankModel.Instance.todayBestPlayer;
		todayBestMass.text = CommonUtils.GetUserMassByWeight(RankModel.Instance.todayBestWeight);
		storyBest.text = RankModel.Instance.storyBestPlayer;
		storyBestMass.text = CommonUtils.GetUserMassByWeight(RankModel.Instance.storyBestWeight);
	}
	protected override void HanderAfterOpenView()
	{
		// The labels are filled right after the query is sent, from the values already held in the
		// model.
		MsgQuery.Send_QueryBest();
		UpdateShow();
		base.HanderAfterOpenView();
	}
    #endregion

}

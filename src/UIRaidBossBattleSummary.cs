/*
 * Shows the raid boss result screen. On initialize it closes any open pause UI and quit box, then
 * shows the common node plus either the win node with the soul shards gained or the lose node with
 * a reason. Continue exits the level.
 */
using UnityEngine;

public class UIRaidBossBattleSummary : MonoBehaviour {
	
	public GameObject	node_common;
	public GameObject	node_win;
	public GameObject	node_lose;
	public UILabel		lbl_continue;
	public UILabel		lbl_loseInfo;
	public UILabel		lbl_rewardCount;
	public UITexture	txtr_win;
	public GameObject	node_fx;

	void Awake () 
	{
		
	}

	void Start () 
	{
		
	}

	// Update is called once per frame
	void Update () 
	{
		
	}
	
	void OnInitialize()
	{
		if (UIManager.Instance.IsUIOpened("UIGamePaused"))
		{
			UIManager.Instance.CloseUI("UIGamePaused");
		}
		
		if(RaidBossEventManager.Instance.MsgBoxQuit != null)
		{
			UIMessageBoxManager.Instance.CloseMessageBox(RaidBossEventManager.Instance.MsgBoxQuit);
			RaidBossEventManager.Instance.MsgBoxQuit = null;
		}
		
		// All three nodes are hidden first so only one of win or lose ends up active beside the
		// common node.
		node_common.SetActive(false);
		node_win.SetActive(false);
		node_lose.SetActive(false);
		
		node_common.SetActive(true);
		
		if(BattleSummary.Instance.IsFinish)
		{
			node_win.SetActive(true);
			// Reward is the current soul shard count minus the count saved in OldSoulshard; for
			// example 130 minus 100 shows 30.
			lbl_rewardCount.text = (PlayerInfoManager.Singleton.AccountProfile.CurPlayerProfile.SoulShard - RaidBossEventManager.Instance.OldSoulshard).ToString();
		}
		else
		{
			node_lose.SetActive(true);
			// Any other fail reason leaves the lose label unchanged.
			if(RaidBossEventManager.Instance.FailReason == RAIDBOSS_FAILREASON.TIMEOUT)
			{
				lbl_loseInfo.text = Localization.instance.Get("IDS_RAIDBOSS_FAIL1");
			}
			else if(RaidBossEventManager.Instance.FailReason == RAIDBOSS_FAILREASON.KILLED)
			{
				lbl_loseInfo.text = Localization.instance.Get("IDS_RAIDBOSS_FAIL2");
			}
		}
	}
	
	void OnBtnClickedContinue()
	{
		LevelManager.Singleton.ExitLevel();
	}
}

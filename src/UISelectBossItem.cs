/*
 * Shows one boss card in the picker and, when tapped, prepares the fight and hands it back to
 * UISelectBoss.RequestFight. SetData stores the parent screen and the boss data, then fills the
 * labels and loads the scene and boss textures by path. A count of zero or less shows the mask and
 * blocks selection.
 */
using UnityEngine;

public class UISelectBossItem : MonoBehaviour
{
    public UITexture txtr_scene;
    public UITexture txtr_boss;
    public GameObject node_mask;
    public GameObject node_lvRcmmd;
    public UILabel lbl_bossName;
    public UILabel lbl_rcmmdGS;
    public UILabel lbl_leftAmount;
    public UILabel lbl_rewardAmount;

    private UISelectBoss parentUI;
    private RaidBossInfo bossInfo;

    public void SetData(UISelectBoss parentUI, RaidBossInfo bossInfo)
    {
        this.parentUI = parentUI;
        this.bossInfo = bossInfo;
        RefreshUI();
    }

    void RefreshUI()
    {
        if (bossInfo == null)
        {
            return;
        }

        lbl_bossName.text = Localization.instance.Get(bossInfo.name);
        lbl_rcmmdGS.text = bossInfo.recommendGS.ToString();
        // A negative count is shown as "0".
        lbl_leftAmount.text = bossInfo.count > 0 ? bossInfo.count.ToString() : "0";
        lbl_rewardAmount.text = "x" + bossInfo.rewardAmount.ToString();

        txtr_scene.mainTexture = Zenmetor.AssetBundles.AssetBundles.Load(bossInfo.sceneTxtrPath, typeof(Texture)) as Texture;
        txtr_boss.mainTexture = Zenmetor.AssetBundles.AssetBundles.Load(bossInfo.bossTxtrPath, typeof(Texture)) as Texture;
        node_lvRcmmd.SetActive(bossInfo.lvRcmmd);
        node_mask.SetActive(bossInfo.count <= 0);
    }

    void OnItemSelected()
    {
        if (bossInfo.count <= 0)
        {
            return;
        }

        // The level, difficulty 0, the time limit and the selected ID are all set before
        // RequestFight, so they are in place when the start request is sent.
        WorldMapController.LevelName = bossInfo.levelID;
        WorldMapController.DifficultyLevel = 0;
        RaidBossEventManager.Instance.TimeLimit = bossInfo.timeLimit;
        parentUI.selectedBossID = bossInfo.ID;

        parentUI.RequestFight();
    }
}

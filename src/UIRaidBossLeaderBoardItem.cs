/*
 * Shows one raid boss leaderboard row with rank, name and soul shard count. SetData stores the
 * parent screen and player info, then refreshes the row. Rows with even ranks get the light
 * background.
 */
using UnityEngine;
using zenmetor.Telbeto;

public class UIRaidBossLeaderBoardItem : MonoBehaviour
{
    public GameObject node_lightBG;
    public GameObject node_blueBG;

    public UILabel lbl_rank;
    public UILabel lbl_name;
    public UILabel lbl_SS;

    private UIRaidBossMain parentUI;
    private RaidBossPlayerInfo playerInfo;

    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {

    }

    public void SetData(UIRaidBossMain parentUI, RaidBossPlayerInfo playerInfo)
    {
        this.parentUI = parentUI;
        this.playerInfo = playerInfo;

        RefreshUI();
    }

    public void SetData(RankedLeaderboardEntry entry, long starIndex, LeaderboardTypes lbType, string gsJson)
    {
    }

    #region event handler
    private void OnItemSelected()
    {
    }
    #endregion

    private void RefreshUI()
    {
        // Without player info the row keeps whatever its labels held.
        if (playerInfo == null)
        {
            return;
        }

        // rank 0 means in concession but actually did not reach this place in leaderboard
        lbl_rank.text = playerInfo.rank != 0 ? playerInfo.rank.ToString() : "--";
        lbl_name.text = playerInfo.name;
        lbl_SS.text = playerInfo.SSCount.ToString();

        // Rank 0 counts as even, so a row shown as "--" also gets the light background.
        node_lightBG.SetActive(playerInfo.rank % 2 == 0);
    }

    // Update is called once per frame
    void Update()
    {
    }
}

/*
 * Shows the guild salary and credits it. show fills the salary label from GuildManager, and the
 * salary handlers either add the returned amount as soft currency or show a connection error,
 * re-enabling the buttons in both cases.
 */
using UnityEngine;

public class UIGuildQuestPanel : MonoBehaviour 
{
    public UILabel _salary;
    public UILabel _quest;
	public UILabel _prayCost;
    public UIButton _salaryBtn;
    public UIButton _prayBtn;
    public UIButton _questBtn;
    
    void enableButtons(bool isEnable)
    {
    }
    
    public void show()
    {
        _salary.text = string.Format(Localization.instance.Get("salary: {0}"),GuildManager.Instance.Salary);
        enableButtons( true );
    }
    
	void Start () 
    {
	
	}
	
	void Update () 
    {
	
	}
    
    public void onClickSalary()
    {
        enableButtons(false);
    }
    
    public void on_guild_salary(CGSMessage msg)
    {
        // The CGS value arrives as a double and is cast to int, which drops any fraction.
        PlayerInfoManager.Singleton.AccountProfile.AddSoftCurrency( (int)((double)msg.getValue("salary")) );
        SoundManager.Instance.PlaySoundEffect("money_loot");
        enableButtons(true);
    }
    
    public void on_guild_salary_error(CGSMessage msg)
    {
        GluonCGSManager.Instance.popupConnectError();
        enableButtons(true);
    }

	
}

using UnityEngine;

/// <summary>What a new account starts with: its account values and each class's equipment and items.</summary>
public class InitInformation : ScriptableObject
{
	public AccountProfile _accountProfile = new AccountProfile();
	public string[] _defaultEquipment_mage;
	public string[] _defaultEquipment_warrior;
	public string[] _defaultEquipment_monk;
	public string[] _defaultItems_mage;
	public string[] _defaultItems_warrior;
	public string[] _defaultItems_monk;
}

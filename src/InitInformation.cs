using UnityEngine;
using System.Collections.Generic;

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
	/// <summary>The showcase gear each class wears on the character selection's carousel.</summary>
	public List<string> _loginEquipment_mage = new List<string>();
	public List<string> _loginEquipment_warrior = new List<string>();
	public List<string> _loginEquipment_monk = new List<string>();
}

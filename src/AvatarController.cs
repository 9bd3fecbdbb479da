using UnityEngine;
using System.Collections.Generic;

/// <summary>A hero model: whose it is (name, guild, class) and the equipment it wears.</summary>
public class AvatarController : MonoBehaviour
{
	public string _nickname;
	public string _guildName;
	public int _class;

	/// <summary>The equipment on the model, as EquipmentAssembler put it on.</summary>
	public readonly List<EWEquipmentsBase> _equipments = new List<EWEquipmentsBase>();

	public void Init(string nickname, string guildName, int playerClass)
	{
		_nickname = nickname;
		_guildName = guildName;
		_class = playerClass;
	}

	/// <summary>Takes off the equipment the model wears, so new equipment does not stack on it.</summary>
	public void RemoveWeapons()
	{
		foreach (EWEquipmentsBase equipment in _equipments)
		{
			if (equipment)
			{
				Destroy(equipment.gameObject);
			}
		}
		_equipments.Clear();
	}

	/// <summary>The portrait taken of the hero where it stands (the art is not in the project, so a blank of its name).</summary>
	public Texture Icon;

	/// <summary>Takes the hero's portrait, as its class and equipment look now.</summary>
	public void TakeIcon()
	{
		Icon = new Texture { name = "icon_" + (EW_PLAYER_CLASS)_class + "_" + _nickname };
	}
}

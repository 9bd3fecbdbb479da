using UnityEngine;

/// <summary>Puts equipment models on hero models.</summary>
public class EquipmentAssembler
{
	public static readonly EquipmentAssembler Singleton = new EquipmentAssembler();

	/// <summary>A copy of the equipment's model goes on the hero, under its object.</summary>
	public void Assemble(EWEquipmentsBase equipment, AvatarController avatar)
	{
		GameObject worn = (GameObject)Object.Instantiate(equipment.gameObject);
		worn.name = equipment.gameObject.name;
		worn.transform.parent = avatar.transform;
		avatar._equipments.Add(worn.GetComponent<EWEquipmentsBase>());
	}
}

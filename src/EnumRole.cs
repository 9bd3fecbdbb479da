/// <summary>
/// The role the character selection is asked to show (GluonManager.SelectedRole): a class by its
/// index (0 mage, 1 warrior, 2 monk), -1 for the three-role carousel, or NotAvailable when there is
/// no request.
/// </summary>
public enum EnumRole
{
	NotAvailable = -2,
	Role_Mage = 0,
}

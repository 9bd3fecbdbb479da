using UnityEngine;

// The class selection's scene, and the view registry's Google gifting screen.
public static partial class UIViews
{
	/// <summary>
	/// The class selection's scene, as it holds its selector: the single-class stage (1) and the
	/// three-class carousel (3), each turning on its axis with a dummy for each class's model, the
	/// mage's lock and unlock, and Facebook. The selector opens and closes the "CharacterSelection"
	/// and "GameStart" screens itself.
	/// </summary>
	public static void LoadCharacterSelection()
	{
		var ui = new GameObject("CharacterSelector");
		ui.SetActive(false);
		var selector = ui.AddComponent<CharacterSelector>();
		// The models in Resources/Characters/, by class: 0 mage, 1 warrior, 2 monk.
		selector.defaultRoleLabels = new[] { "mage_selection", "warrior_selection", "monk_selection" };
		Fill(selector);
		// Each stage's labels and start button show with it.
		foreach (Component widget in new Component[] { selector.stage1RoleName, selector.stage1RoleLevel, selector.stage1DifficultyLevel, selector.buttonStart1 })
		{
			widget.transform.parent = selector.stage_1.transform;
		}
		foreach (Component widget in new Component[] { selector.stage3NickName, selector.stage3RoleName, selector.stage3RoleLevel, selector.stage3RoleNameTitle, selector.stage3RoleIntro, selector.stage3DifficultyLevel, selector.buttonStart3 })
		{
			widget.transform.parent = selector.stage_3.transform;
		}
		foreach (Transform axis in new[] { selector.stage_1_axis, selector.stage_3_axis })
		{
			for (int i = 1; i <= 3; i++)
			{
				Child(axis.gameObject, "Dummy00" + i);
			}
		}
		selector.mageUnlockBtn.AddComponent<UIImageButton>();
		Button(selector.buttonStart1.gameObject, ui, "StartGame");
		Button(selector.buttonStart3.gameObject, ui, "StartGame");
		Button(Child(selector.stage_3, "Next"), ui, "ShowNextSelection");
		Button(Child(selector.stage_3, "Previous"), ui, "ShowPreviousSelection");
		Button(selector.mageUnlockPayBtn, ui, "UnlockMage");
		Button(selector.mageUnlockBtn, ui, "GoToUnlockMage");
		Button(selector.buttonMoreRoles.gameObject, ui, "GoToUnlockMage");
		Button(selector._UIButtonFacebookLogin, ui, "OnFacebookLogin");
		Button(selector._UIButtonFacebookLogout, ui, "OnFacebookLogout");
		Button(selector.stage3NickName.gameObject, ui, "OnNicknamePress");
		ui.SetActive(true);
	}

	private static void BuildGoogleGifting(GameObject ui)
	{
		Fill(ui.AddComponent<UIGoogleGifting>());
		Button(Child(ui, "Inbox"), ui, "OnViewGiftingInbox");
	}
}

using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The screens that UIManager opens, by name: each entry builds the screen as its prefab would, on an
/// inactive root, with the prefabs its fields hold. A name with no entry is a blank placeholder.
/// </summary>
public static class UIViews
{
	private static readonly Dictionary<string, Action<GameObject>> _views = new Dictionary<string, Action<GameObject>>
	{
		{ "FPSMem", BuildFPSMem },
		{ "Instantiation", ui => ui.AddComponent<Instantiation>().brick = Prefab("Brick").transform },
		{ "AllocateTest", ui => ui.AddComponent<AllocateTest>().cubePrefab = Prefab("Cube", typeof(PhotonView)).transform },
		{ "AllocateSerialize", BuildAllocateSerialize },
		{ "TestAuthenticate", ui => ui.AddComponent<TestAuthenticate>() },
		{ "CGS", ui => ui.AddComponent<CGS>() },
		{ "CgsTest", ui => ui.AddComponent<CgsTest>()._itemDataList = new[] { Resources.Load<ItemDataList>("ItemDataList") } },
		{ "DynamicAssets", ui => Resources.Load<DynamicAssetLoader>("DynamicAssetLoader").LoadAllAssets(ui.transform) },
	};

	private static GameObject _prefabs;

	/// <summary>The screen's root, inactive until its opener places it.</summary>
	public static GameObject Build(string name)
	{
		var ui = new GameObject(name);
		ui.SetActive(false);
		Action<GameObject> build;
		if (_views.TryGetValue(name, out build))
		{
			build(ui);
		}
		return ui;
	}

	/// <summary>
	/// An object out of the scene that Instantiate copies: it lies under an inactive holder, so it runs
	/// nothing itself. Missing art is a blank object.
	/// </summary>
	private static GameObject Prefab(string name, params Type[] components)
	{
		if (!_prefabs)
		{
			_prefabs = new GameObject("Prefabs");
			_prefabs.SetActive(false);
		}
		var prefab = new GameObject(name, components);
		prefab.transform.parent = _prefabs.transform;
		return prefab;
	}

	private static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		var child = new GameObject(name, components);
		child.transform.parent = parent.transform;
		return child;
	}

	// The sampler: the checker, its three sources, the console store, and the web store where the
	// GAME_FPSMEM_URL setting names an address.
	private static void BuildFPSMem(GameObject ui)
	{
		ui.AddComponent<FPSMemDataBase>();
		ui.AddComponent<FPSMemDataPlatform>();
		ui.AddComponent<FPSMemDataScene>();
		ui.AddComponent<FPSMemStoreConsole>();
		var web = ui.AddComponent<FPSMemStoreWeb>();
		web.WebStoreAddress = Environment.GetEnvironmentVariable("GAME_FPSMEM_URL");
		web.enabled = !string.IsNullOrEmpty(web.WebStoreAddress);
	}

	// This peer's view and another's copy of it with the same view id, which reads what the first writes.
	private static void BuildAllocateSerialize(GameObject ui)
	{
		foreach (bool mine in new[] { true, false })
		{
			GameObject go = Child(ui, mine ? "Mine" : "Remote", typeof(AllocateSerialize), typeof(PhotonView));
			go.GetComponent<AllocateSerialize>().currentHealth = mine ? 100 : 0;
			var view = go.GetComponent<PhotonView>();
			view.viewID = 1;
			view.isMine = mine;
			view.observed = go.GetComponent<AllocateSerialize>();
		}
	}
}

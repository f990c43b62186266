// The engine's part: the three scenes built in code, with the objects, names, tags, prefabs and
// inspector values the scripts look up or read. Blank meshes and materials stand for art.
using System.Collections.Generic;
using Stubs;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

static class Scenes
{
	/// <summary>
	/// Set by the host before the scenes are built. MainMenu copies it into ServerConnect only when
	/// it is non-null.
	/// </summary>
	public static string sServerAddress;

	/// <summary>
	/// One list row per name, laid out in this order by AchievementList.
	/// </summary>
	static readonly string[] sAchievements = { "HoleInOne", "MadMax", "SaneMax", "Sprung", "KitchenSink", "Speed", "Turtle", "FrictionBurn", "SlipnSlide", "PrettyHeavyDude", "Weightless", "Polybutadiene", "TonneOfBricks", "TheBureaucrat", "Cowboy", "RunForestRun", "YayFirstRun", "WindFarm", "Carpenter" };
	/// <summary>
	/// Each name becomes a root object with an AudioSource. The script lookups depend on these
	/// exact names.
	/// </summary>
	static readonly string[] sSounds = { "MarbleDrop", "BallRoll", "WoodImpact06", "WoodRoll04", "CardboardImpact01", "CardboardRoll01", "RubberImpact01", "PlasticImpact01", "PlasticRoll06", "MetalImpact14", "Success" };

	// Name, physics material, where the next piece goes, number of variations.
	static readonly (string sName, string sMaterial, Vector3 vOut, int iVariations)[] oPieceTypes =
	{
		("Straight_1X1", "Wood", new Vector3(0, 0, 1), 1),
		("Corner_1X1", "Wood", new Vector3(1, 0, 0), 2),
		("Ramp_1X1", "Cardboard", new Vector3(0, -0.5f, 1), 2),
		("Drop_1X1", "Cardboard", new Vector3(0, -1, 0), 1),
		("Funnel", "PVC", new Vector3(0, -1, 0), 1),
		("Tube_1X1", "PVC", new Vector3(0, 0, 1), 2),
		("Spiral", "PVC", new Vector3(0, -1, 0), 1),
		("Trampoline_1X1", "Rubber", new Vector3(0, 0.5f, 1), 1),
		("Trampoline_Diag_1X1", "Rubber", new Vector3(1, 0.5f, 1), 1),
		("WaterWheel", "Wood", new Vector3(0, -1, 1), 1),
		("SpinningSpool", "Wood", new Vector3(0, -1, 0), 1),
		("Chute_2X1", "Cardboard", new Vector3(0, -0.5f, 2), 3),
	};

	/// <summary>
	/// Index 0 must be the main menu, because the host loads scene 0 at start.
	/// </summary>
	public static void Register()
	{
		Engine.Scenes[0] = MainMenu;
		Engine.Scenes[1] = Builder;
		Engine.Scenes[2] = RunLinker;
	}

	// ---------------------------------------------------------------- helpers

	static GameObject Go(string sName, Transform tParent = null, bool bActive = true, float x = 0, float y = 0, float z = 0)
	{
		// Every object gets a RectTransform, so any transform in these scenes can be cast to
		// RectTransform.
		GameObject o = new GameObject(sName, typeof(RectTransform));
		// Passing false keeps local coordinates, so the position set next is relative to the
		// parent.
		if (tParent != null) o.transform.SetParent(tParent, false);
		o.transform.localPosition = new Vector3(x, y, z);
		// Activity is set last, after parenting and position.
		o.SetActive(bActive);
		return o;
	}

	static T Add<T>(GameObject o) where T : Component => o.AddComponent<T>();

	static Text Label(string sName, Transform tParent, string sText = "")
	{
		Text t = Add<Text>(Go(sName, tParent));
		t.text = sText;
		return t;
	}

	/// <summary>
	/// The extra arguments are stored with the persistent call. The host's click command can then
	/// select between buttons by these stored arguments.
	/// </summary>
	static Button Btn(string sName, Transform tParent, Object oTarget, string sMethod, params object[] oArgs)
	{
		Button b = Add<Button>(Go(sName, tParent));
		Add<Image>(b.gameObject);
		// Every button gets an Image, which some scripts read back (see iSwitchVariationImage
		// below).
		b.onClick.AddPersistentListener(oTarget, sMethod, oArgs);
		return b;
	}

	static Slider Sld(string sName, Transform tParent, Object oTarget, string sMethod, params object[] oArgs)
	{
		Slider s = Add<Slider>(Go(sName, tParent));
		s.onValueChanged.AddPersistentListener(oTarget, sMethod, oArgs);
		return s;
	}

	static Scrollbar Scroll(string sName, Transform tParent)
	{
		Scrollbar s = Add<Scrollbar>(Go(sName, tParent));
		// Scrollbars start at 1. The host's show command prints this as "scrollbar 1".
		s.value = 1;
		return s;
	}

	static RectTransform Rect(string sName, Transform tParent, float w, float h)
	{
		RectTransform r = (RectTransform)Go(sName, tParent).transform;
		r.sizeDelta = new Vector2(w, h);
		return r;
	}

	static Notify Notification(Transform tParent)
	{
		// The notification starts hidden. The Close button calls FinishLoading on the Notify
		// component.
		Notify n = Add<Notify>(Go("Notify", tParent, false));
		n.oNotifyText = Label("NotifyText", n.transform);
		n.oCloseButton = Btn("Close", n.transform, n, "FinishLoading");
		n.oButtonText = Label("CloseText", n.oCloseButton.transform, "OK");
		n.oRollingBallPos1 = Rect("RollingBallPos1", n.transform, 10, 10);
		n.oRollingBallPos2 = Rect("RollingBallPos2", n.transform, 10, 10);
		n.oBallImage = Rect("BallImage", n.transform, 10, 10);
		return n;
	}

	static Transform AchievementList(string sName, Transform tParent)
	{
		Transform t = Go(sName, tParent).transform;
		for (int i = 0; i < sAchievements.Length; i++)
		{
			// Rows stack downward 40 units apart, so row i sits at y = -40·i: the fourth
			// achievement is at -120.
			GameObject o = Go(sAchievements[i], t, true, 0, -40 * i);
			Add<Image>(o);
			// Each row starts with its tick hidden and its cross shown.
			Go("Tick", o.transform, false);
			Go("Cross", o.transform);
		}
		return t;
	}

	static void Sounds()
	{
		foreach (string sName in sSounds)
		{
			AudioSource a = Add<AudioSource>(Go(sName));
			// One second of mono audio at 44100 Hz. Clips whose names contain "Roll" loop; the
			// impacts and "Success" play once.
			a.clip = AudioClip.Create(sName, 44100, 1, 44100, false);
			a.loop = sName.Contains("Roll");
		}
	}

	/// <summary>
	/// Fireworks i sits at x = -4 + i and z = 6. Numbers 1 to 8 therefore span x from -3 to 4.
	/// </summary>
	static ParticleSystem Fireworks(int i) => Add<ParticleSystem>(Go("Fireworks" + i, null, true, -4 + i, 0, 6));

	/// <summary>
	/// A new set is made on each call, so each scene's pieces get their own physic material
	/// instances.
	/// </summary>
	static Dictionary<string, PhysicMaterial> PhysicMaterials()
	{
		var o = new Dictionary<string, PhysicMaterial>();
		o["Wood"] = new PhysicMaterial("Wood") { bounciness = 0.1f, staticFriction = 0.6f, dynamicFriction = 0.6f };
		o["Cardboard"] = new PhysicMaterial("Cardboard") { bounciness = 0.05f, staticFriction = 0.8f, dynamicFriction = 0.8f };
		o["Rubber"] = new PhysicMaterial("Rubber") { bounciness = 0.9f, staticFriction = 0.5f, dynamicFriction = 0.5f };
		o["PVC"] = new PhysicMaterial("PVC") { bounciness = 0.2f, staticFriction = 0.3f, dynamicFriction = 0.3f };
		return o;
	}

	/// <summary>
	/// Builds one prefab per entry of oPieceTypes. The render materials created here are shared by
	/// every piece in the set. bBuilder decides whether pieces get the gizmo component.
	/// </summary>
	static List<GameObject> PiecePrefabs(bool bBuilder)
	{
		var oPhysic = PhysicMaterials();
		Material mDefault = new Material("") { name = "Default" };
		Material mSelected = new Material("") { name = "Selected" };
		Material mRed = new Material("") { name = "Red" };
		var oPrefabs = new List<GameObject>();
		foreach (var p in oPieceTypes)
		{
			GameObject o = Go(p.sName);
			// Pieces are tagged "Piece" so scripts can find them by tag.
			o.tag = "Piece";
			Add<MeshRenderer>(o).material = mDefault;
			Add<MeshCollider>(o).sharedMaterial = oPhysic[p.sMaterial];
			PieceMaterialStorage oMaterials = Add<PieceMaterialStorage>(o);
			oMaterials.Default = mDefault;
			oMaterials.Selected = mSelected;
			oMaterials.Intersecting = mRed;
			SnappingUnits oSnap = Add<SnappingUnits>(o);
			oSnap.oIntersectionTriggerScript = Add<IntersectionTrigger>(o);
			oSnap.oColliderPlane = Go("MovePlane", o.transform, false);
			VariationSwitcher oVariations = Add<VariationSwitcher>(o);
			GuideCubeHandler oGuide = Add<GuideCubeHandler>(o);
			for (int i = 0; i < p.iVariations; i++)
			{
				// Only the first variation starts active. A type with iVariations 3 gets
				// Variation0, Variation1 and Variation2, with only Variation0 shown.
				oVariations.Variations.Add(Go("Variation" + i, o.transform, i == 0));
				// All guide cubes start hidden. The first one is the current guide.
				oGuide.oGuideCubeVariants.Add(Go("GuideCube" + i, o.transform, false));
			}
			oGuide.Guidecube = oGuide.oGuideCubeVariants[0];
			// Moving pieces by gizmo belongs to the builder only.
			if (bBuilder) Add<TransformGizmos>(o);
			// The "Out" child's local position is the tuple's vOut. For Ramp_1X1 that is (0, -0.5,
			// 1).
			Go("Out", o.transform, true, p.vOut.x, p.vOut.y, p.vOut.z);
			if (p.sName == "WaterWheel" || p.sName == "SpinningSpool")
			{
				WaterWheelBehaviour oWheel = Add<WaterWheelBehaviour>(o);
				oWheel.tWheel = Go("Wheel", o.transform).transform;
				// The water wheel turns about local z at -20; the spool turns about y at -100.
				oWheel.eulerAngleVelocity = p.sName == "WaterWheel" ? new Vector3(0, 0, -20) : new Vector3(0, -100, 0);
			}
			// Marked as an asset after it is fully assembled, so the prefab carries every child
			// and component.
			Engine.MakeAsset(o);
			oPrefabs.Add(o);
		}
		return oPrefabs;
	}

	static GameObject BallPrefab(PhysicMaterial oMaterial)
	{
		GameObject oEffect = Go("CollisionEffect");
		// The collision effect removes itself after one second.
		Add<DestroySelf>(oEffect).fSeconds = 1;
		Engine.MakeAsset(oEffect);

		GameObject o = Go("Ball");
		o.tag = "Ball";
		Add<MeshRenderer>(o);
		Add<SphereCollider>(o).sharedMaterial = oMaterial;
		BallBehaviour b = Add<BallBehaviour>(o);
		b.oThisRigidbody = Add<Rigidbody>(o);
		b.tTransform = o.transform;
		b.oCollisionPrefab = oEffect;
		// The ball camera starts inactive and is tagged MainCamera like the rig's camera.
		GameObject oCamera = Go("BallCamera", o.transform, false);
		oCamera.tag = "MainCamera";
		Add<Camera>(oCamera);
		b.tThisCamera = oCamera.transform;
		Engine.MakeAsset(o);
		return o;
	}

	static GlobalPhysics PhysicsPanel(GameObject oControl, Transform tParent, PlayerControl oPlayer)
	{
		GlobalPhysics g = Add<GlobalPhysics>(oControl);
		// A fresh ball material is created for each panel. BallPrefab takes it so the balls use
		// the material these sliders edit.
		g.BallMaterial = new PhysicMaterial("Ball");
		// The run linker passes null here, because it has no PlayerControl.
		g.oPlayerControl = oPlayer;
		Transform t = Go("PhysicsPanel", tParent).transform;
		// All three sliders are wired with the argument true. Their scrollbars are separate
		// widgets with no listeners and start at 1.
		g.BounceSlider = Sld("BounceSlider", t, g, "ChangeBallBounciness", true);
		g.FrictionSlider = Sld("FrictionSlider", t, g, "ChangeBallFriction", true);
		g.GravitySlider = Sld("GravitySlider", t, g, "ChangeGravity", true);
		g.BounceScroll = Scroll("BounceScroll", t);
		g.FrictionScroll = Scroll("FrictionScroll", t);
		g.GravityScroll = Scroll("GravityScroll", t);
		return g;
	}

	static (WMG_Axis_Graph, WMG_Series) Graph(Transform tParent, bool bActive)
	{
		WMG_Axis_Graph g = Add<WMG_Axis_Graph>(Go("Graph", tParent, bActive));
		// The series is created as a child of the graph, so hiding the graph also hides the
		// series.
		return (g, Add<WMG_Series>(Go("Series", g.transform)));
	}

	static UI_Scores Scores(Transform tPanel)
	{
		UI_Scores s = Add<UI_Scores>(tPanel.gameObject);
		s.oTimeText = Label("Time", tPanel);
		s.oSpeedText = Label("Speed", tPanel);
		s.oDistanceText = Label("Distance", tPanel);
		s.oPiecesText = Label("Pieces", tPanel);
		s.oAirTimeText = Label("AirTime", tPanel);
		return s;
	}

	static (Camera, GameObject) CameraRig(Vector3 vAngles)
	{
		// The pivot carries the angle. The camera sits 10 units back along the pivot's local z, so
		// turning the pivot orbits the camera.
		GameObject oPivot = Go("cameraPivot");
		oPivot.transform.eulerAngles = vAngles;
		GameObject oCamera = Go("Main Camera", oPivot.transform, true, 0, 0, -10);
		oCamera.tag = "MainCamera";
		return (Add<Camera>(oCamera), oPivot);
	}

	// ---------------------------------------------------------------- scene 0: main menu

	static void MainMenu()
	{
		GameObject oControl = Go("ControlObject");
		ExternalFiles oFiles = Add<ExternalFiles>(oControl);
		ServerConnect oServer = Add<ServerConnect>(oControl);
		// Without an address from the host, ServerConnect keeps whatever it already holds.
		if (sServerAddress != null) oServer.sServerAddress = sServerAddress;

		Transform tCanvas = Go("Canvas").transform;
		Notify oNotify = Notification(tCanvas);

		GameObject oMenu = Go("MainMenu", tCanvas);
		UI_MainMenu oMain = Add<UI_MainMenu>(oMenu);
		oMain.oExternalFiles = oFiles;
		oMain.oNotification = oNotify;
		Btn("NewGame", oMenu.transform, oMain, "NewGame");
		oMain.oContinueButton = Btn("Continue", oMenu.transform, oMain, "ContinueGame");
		Btn("Information", oMenu.transform, oMain, "Information");
		Btn("HighScores", oMenu.transform, oMain, "HighScoresButton");
		Btn("Settings", oMenu.transform, oMain, "SettingsButton");
		Btn("Quit", oMenu.transform, oMain, "QuitGame");

		GameObject oInfo = Go("InformationPanel", tCanvas, false);
		UI_InformationPanel oInfoPanel = Add<UI_InformationPanel>(oInfo);
		oInfoPanel.oMainMenu = oMenu;
		Btn("Back", oInfo.transform, oInfoPanel, "BackButton");
		Label("InformationText", oInfo.transform, "Build a marble run from track pieces, then roll a ball through it into the tin.");
		Hyperlink oLink = Add<Hyperlink>(Go("SupportLink", oInfo.transform));
		// bBallRunOnlySupportLink is switched on, and OpenLink calls ClickLink on this component.
		oLink.sURL = "http://localhost/support";
		oLink.bBallRunOnlySupportLink = true;
		oLink.oText = Label("LinkText", oLink.transform, "Support");
		oLink.oUnderline = Add<Image>(Go("Underline", oLink.transform, false));
		Btn("OpenLink", oLink.transform, oLink, "ClickLink");

		GameObject oSettings = Go("SettingsPanel", tCanvas, false);
		GameObject oAchievementsPanel = Go("AchievementsPanel", tCanvas, false);
		// On the panel, its Escape handler acts only while the panel shows.
		Achievements oAchievements = Add<Achievements>(oAchievementsPanel);
		oAchievements.oExternalFiles = oFiles;
		// Settings and Achievements both sit directly on the canvas, starting hidden. The Back
		// button closes settings back to the main menu panel.
		UI_MenuPanel oSettingsBack = Add<UI_MenuPanel>(oSettings);
		oSettingsBack.oldPanel = oMenu;
		oSettingsBack.newPanel = oSettings;
		Btn("Back", oSettings.transform, oSettingsBack, "closeNewPanel");
		UI_AchievementMainMenu oAchvMenu = Add<UI_AchievementMainMenu>(oSettings);
		oAchvMenu.oAchievementsPanel = oAchievementsPanel;
		oAchvMenu.oSettingsPanel = oSettings;
		Btn("Achievements", oSettings.transform, oAchvMenu, "AchievementsOpen");
		InputField oUserName = Add<InputField>(Go("UserName", oSettings.transform));
		// The user name is saved when editing ends, not on each keystroke.
		oUserName.onEndEdit.AddPersistentListener(oFiles, "SaveUserName");
		oAchievements.oAchvMainMenu = oAchvMenu;
		oAchievements.oAchievementPanel = AchievementList("AchievementList", oAchievementsPanel.transform);
		Btn("Close", oAchievementsPanel.transform, oAchvMenu, "AchievementsClose");

		GameObject oRuns = Go("MyRunsPanel", tCanvas, false);
		oMain.ohighscorespanel = oRuns;
		oMain.oSettingsPanel = oSettings;
		oMain.oInformationPanel = oInfo;
		UI_MyRunsMenu oRunsMenu = Add<UI_MyRunsMenu>(oRuns);
		LoadSaves oLoadSaves = Add<LoadSaves>(oRuns);
		oRunsMenu.oMainMenu = oMenu;
		oRunsMenu.oLoadSaves = oLoadSaves;
		oRunsMenu.oExternalFiles = oFiles;
		oRunsMenu.oNotification = oNotify;
		oRunsMenu.oUIClick02 = Add<AudioSource>(Go("UIClick02", oRuns.transform));
		oRunsMenu.oUIClick02.clip = AudioClip.Create("UIClick02", 4410, 1, 44100, false);
		Btn("Back", oRuns.transform, oRunsMenu, "BackButton");

		GameObject oRegular = Go("RegularButtons", oRuns.transform);
		Btn("ClearAll", oRegular.transform, oRunsMenu, "ClearAllButton");
		Btn("ImportCode", oRegular.transform, oRunsMenu, "InputCodeButton");
		// Enter and Cancel both call MegaRunOverlay, with true and false. "click MyRunsPanel
		// MegaRunOverlay true" selects the first. Cancel sits inside the overlay, which starts
		// hidden, so it cannot be clicked until the overlay is shown.
		Btn("RunLinkerMode", oRegular.transform, oLoadSaves, "MegaRunOverlay", true);
		GameObject oOverlay = Go("MegarunOverlay", oRuns.transform, false);
		oRunsMenu.oRunLinkerButton = Btn("RunLinker", oOverlay.transform, oRunsMenu, "RunLinkerButton");
		Btn("CancelRunLinker", oOverlay.transform, oLoadSaves, "MegaRunOverlay", false);
		oLoadSaves.oRegularButtons = oRegular;
		oLoadSaves.oMegarunOverlay = oOverlay;
		oLoadSaves.oRegularTitle = Label("Title", oRuns.transform, "My Runs").gameObject;
		oLoadSaves.oMegarunTitle = Label("RunLinkerTitle", oRuns.transform, "Select runs to link").gameObject;
		// The run-linker title starts hidden; the regular title stays shown.
		oLoadSaves.oMegarunTitle.SetActive(false);

		GameObject oSure = Go("AreYouSure", oRuns.transform, false);
		Label("Question", oSure.transform, "Delete all runs?");
		Btn("Yes", oSure.transform, oRunsMenu, "ImSure");
		Btn("No", oSure.transform, oRunsMenu, "NotSure");
		oRunsMenu.oAreYouSure = oSure;
		GameObject oSureOne = Go("AreYouSureOne", oRuns.transform, false);
		Label("Question", oSureOne.transform, "Delete this run?");
		Btn("Yes", oSureOne.transform, oRunsMenu, "ImSureDeleteOne");
		Btn("No", oSureOne.transform, oRunsMenu, "NotSureOnlyOne");
		oRunsMenu.oAreYouSureOnlyOne = oSureOne;

		GameObject oInput = Go("InputCodePanel", oRuns.transform, false);
		oRunsMenu.oInputField = oInput;
		UI_InputCode oInputCode = Add<UI_InputCode>(oInput);
		oInputCode.oExternalFiles = oFiles;
		oInputCode.oServerConnect = oServer;
		oInputCode.oMyRunsMenu = oRunsMenu;
		oInputCode.oNotification = oNotify;
		oInputCode.oInvalidCode = Label("InvalidCode", oInput.transform, "Invalid code").gameObject;
		oInputCode.oInvalidCode.SetActive(false);
		Button oConfirm = Btn("Confirm", oInput.transform, oInputCode, "ConfirmButton");
		// Confirm starts disabled. NoEmptyInputStrings holds it as the button to toggle, and is
		// fed by the code field's onValueChanged.
		oConfirm.interactable = false;
		Btn("Cancel", oInput.transform, oInputCode, "CancelButton");
		NoEmptyInputStrings oNoEmpty = Add<NoEmptyInputStrings>(oInput);
		oNoEmpty.oButtonToDisble = oConfirm;
		oInputCode.oText = Add<InputField>(Go("CodeField", oInput.transform));
		oInputCode.oText.onValueChanged.AddPersistentListener(oNoEmpty, "OnTextChange");

		oLoadSaves.oExternalFile = oFiles;
		oLoadSaves.oNotification = oNotify;
		// The visible panel area is 800 by 600.
		oLoadSaves.oRunsScrollablePanel = Rect("RunsScrollablePanel", oRuns.transform, 800, 600);
		// The holder is the scrolled content, sized to its rows beyond the panel's own height.
		oLoadSaves.tSaveHolder = Rect("SaveHolder", oLoadSaves.oRunsScrollablePanel, 800, 600);
		oLoadSaves.ScrollPanel = oLoadSaves.tSaveHolder.gameObject;
		oLoadSaves.Guide = Rect("Guide", oRuns.transform, 10, 10);
		// The scrollbar is linked to the list only through SliderMoveToTop.
		Scroll("RunsScrollbar", oRuns.transform).gameObject.AddComponent<SliderMoveToTop>();

		GameObject oRow = Go("SaveRow");
		((RectTransform)oRow.transform).sizeDelta = new Vector2(800, 100);
		UI_Save oSave = Add<UI_Save>(oRow);
		oSave.oMyRunsMenu = oRunsMenu;
		oSave.oServerConnect = oServer;
		oSave.oRunNameText = Label("RunName", oRow.transform);
		oSave.oUserNameText = Label("User", oRow.transform);
		oSave.oDateText = Label("Date", oRow.transform);
		oSave.oCodeText = Label("Code", oRow.transform);
		oSave.oCompleteMark = Go("Complete", oRow.transform);
		oSave.oScreenshot = Add<Image>(Go("Screenshot", oRow.transform));
		oSave.oRegularButtons = Go("RowButtons", oRow.transform);
		Btn("Open", oSave.oRegularButtons.transform, oSave, "OpenButton");
		Btn("Share", oSave.oRegularButtons.transform, oSave, "ShareButton");
		Btn("Delete", oSave.oRegularButtons.transform, oSave, "DeleteButton");
		oSave.oSelectButton = Btn("Select", oRow.transform, oSave, "SelectButton").gameObject;
		// Select and Deselect start hidden; the row first shows only its Open, Share and Delete
		// buttons.
		oSave.oSelectButton.SetActive(false);
		oSave.oDeselectButton = Btn("Deselect", oRow.transform, oSave, "DeselectButton").gameObject;
		oSave.oDeselectButton.SetActive(false);
		// The row is a template stored on LoadSaves, not a visible part of the menu.
		Engine.MakeAsset(oRow);
		oLoadSaves.oUISaveTemplate = oRow;
	}

	// ---------------------------------------------------------------- scene 1: builder

	static void Builder()
	{
		// Same 30° downward tilt as the run linker's rig.
		var (oMainCamera, oPivot) = CameraRig(new Vector3(30, 0, 0));
		oMainCamera.gameObject.AddComponent<PinchZoom>();
		GridCameraAxis oAxis = Add<GridCameraAxis>(oPivot);
		GameObject oShot = Go("ScreenshotCamera", null, true, 0, 8, -8);
		// The screenshot camera is disabled at (0, 8, -8).
		Add<Camera>(oShot).enabled = false;
		Screenshot oScreenshot = Add<Screenshot>(oShot);

		GFRectGrid oGridFramework = Add<GFRectGrid>(Go("Rectangular Grid"));
		// Half-unit grid spacing matches the 0.5 steps of the MoveUp and MoveDown buttons below.
		oGridFramework.spacing = new Vector3(0.5f, 0.5f, 0.5f);
		Transform tGrid = Go("Grid").transform;
		// Inside Grid, the floor is at y -5 and the spawner at 4.5. The goal at -5.5 is half a
		// unit below the floor. The killer box at -12 sits far lower.
		Add<MeshCollider>(Go("HorizontalPlane", tGrid, true, 0, -5, 0));
		GameObject oSpawner = Go("Ball Spawner", tGrid, true, 0, 4.5f, 0);
		Add<SnappingUnits>(oSpawner);
		GameObject oDropGuide = Go("BallDropGuide", oSpawner.transform);
		Add<LineRenderer>(oDropGuide);
		Add<BallDropGuide>(oDropGuide);
		GameObject oTinGoal = Go("Tin_Goal", null, true, 0, -5.5f, 0);
		GameObject oTin = Go("Tin", oTinGoal.transform);
		oTin.tag = "Goal";
		Add<MeshCollider>(oTin);
		GameObject oKiller = Go("BallKiller", null, true, 0, -12, 0);
		Add<BoxCollider>(oKiller);
		Add<DestroyBall>(oKiller);
		// Each guide line gets two vertices.
		foreach (string s in new[] { "GuideLineX", "GuideLineY", "GuideLineZ" }) Add<LineRenderer>(Go(s)).SetVertexCount(2);
		Sounds();

		GameObject oSystem = Go("CameraJoystickSystem 1");
		SwipeCamera oSwipe = Add<SwipeCamera>(oSystem);
		CameraJoystick oCameraJoystick = Add<CameraJoystick>(oSystem);
		oCameraJoystick.CameraPivot = oPivot;
		oSwipe.CameraPivot = oPivot;
		oSwipe.oGridCameraAxis = oAxis;
		oSwipe.drag = 0.5f;
		GameObject oPlane = Go("ColliderPlane");
		oSwipe.oColliderPlane = Add<MeshRenderer>(oPlane);
		// The collider plane's renderer and collider both start disabled.
		oSwipe.oColliderPlane.enabled = false;
		oSwipe.oColliderPlaneCollider = Add<MeshCollider>(oPlane);
		oSwipe.oColliderPlaneCollider.enabled = false;
		oSwipe.oLeftGuide = Add<MeshRenderer>(Go("LeftGuide"));
		oSwipe.oRightGuide = Add<MeshRenderer>(Go("RightGuide"));
		oSwipe.oTopGuide = Add<MeshRenderer>(Go("TopGuide"));
		oSwipe.oBottomGuide = Add<MeshRenderer>(Go("BottomGuide"));
		oSwipe.oFrontGuide = Add<MeshRenderer>(Go("FrontGuide"));
		oSwipe.oBackGuide = Add<MeshRenderer>(Go("BackGuide"));

		// The control object comes after what its Awake looks up.
		GameObject oControl = Go("ControlObject");
		Transform tCanvas = Go("Canvas").transform;
		EventSystem oEvents = Add<EventSystem>(Go("EventSystem", tCanvas));
		ExternalFiles oFiles = Add<ExternalFiles>(oControl);
		Metrics oMetrics = Add<Metrics>(oControl);
		// Component order on the control object is kept as written. These components are added in
		// sequence onto the same object.
		PieceControl oPieces = Add<PieceControl>(oControl);
		Achievements oAchievements = Add<Achievements>(oControl);
		PlayerControl oPlayer = Add<PlayerControl>(oControl);
		GlobalPhysics oPhysics = PhysicsPanel(oControl, tCanvas, oPlayer);
		BallControl oBall = Add<BallControl>(oControl);
		SwapControlMethods oSwap = Add<SwapControlMethods>(oControl);
		Notify oNotify = Notification(tCanvas);

		oSwipe.oPlayerControl = oPlayer;
		oSwipe.oBallControl = oBall;
		CameraMovePivot oFollow = Add<CameraMovePivot>(oSystem);
		oFollow.pieceControlScript = oPieces;
		oFollow.CameraObject = oPivot;
		oFollow.oPlayerControl = oPlayer;
		oFollow.oBallControl = oBall;
		Add<CameraZoom>(oMainCamera.gameObject);

		oAchievements.oExternalFiles = oFiles;
		oPlayer.oExternalFiles = oFiles;
		oPlayer.oNotificationObject = oNotify;
		oPlayer.tGrid = tGrid;
		oPlayer.oPieceControl = oPieces;
		// The builder's pieces carry gizmos. The store makes one buy button from each of these
		// prefabs.
		oPlayer.oPiecesPrefabs = PiecePrefabs(true);
		oPlayer.oTinGoalObject = oTinGoal;
		oPlayer.oBallDropper = oSpawner;
		oPlayer.Swapcontrolmethods = oSwap;
		oPlayer.oGlobalPhysics = oPhysics;
		oPlayer.oScreenshot = oScreenshot;
		// Eight fireworks, numbered 1 to 8.
		oPlayer.pFireworks1 = Fireworks(1); oPlayer.pFireworks2 = Fireworks(2); oPlayer.pFireworks3 = Fireworks(3); oPlayer.pFireworks4 = Fireworks(4);
		oPlayer.pFireworks5 = Fireworks(5); oPlayer.pFireworks6 = Fireworks(6); oPlayer.pFireworks7 = Fireworks(7); oPlayer.pFireworks8 = Fireworks(8);

		oPieces.oBallControl = oBall;
		oPieces.oPlayerControl = oPlayer;
		oPieces.colliderPlane = oPlane;

		// Building controls.
		GameObject oHide = Go("HideDuringRun", tCanvas);
		oBall.oHideDuringRun = oHide;
		Button oStart = Btn("StartRunButton", tCanvas, oBall, "SpawnBall");
		oBall.oStartEndRunText = Label("StartRunText", oStart.transform, "Start Run");
		Btn("Undo", oHide.transform, oPlayer, "UndoButton");
		GameObject oStorePanel = Go("StorePanel", oHide.transform, true, 400);
		PopInOut oStore = Add<PopInOut>(oStorePanel);
		oStore.oPanel1 = oStorePanel;
		oStore.oIconToRotate = Go("StoreIcon", oHide.transform);
		oStore.percentage = 100;
		oStore.DegreesToRotate = 45;
		oStore.fLerpSpeed = 5;
		Btn("StoreButton", oHide.transform, oStore, "Switch");
		// Buy buttons are named "Buy_" plus the prefab name and pass that name as the argument.
		// "click ControlObject BuyPiece Funnel" therefore picks the Funnel button.
		foreach (GameObject p in oPlayer.oPiecesPrefabs) Btn("Buy_" + p.name, oStorePanel.transform, oPlayer, "BuyPiece", p.name);
		oPlayer.oStorePopInOut = oStore;

		GameObject oSelected = Go("SelectedPanel", oHide.transform);
		Add<LockSwipe>(oSelected);
		oPieces.oHideWhenNoSelected = oSelected;
		Btn("Rotate", oSelected.transform, oPieces, "Rotate90");
		oPieces.oSwitchVariationButton = Btn("NextVariation", oSelected.transform, oPieces, "NextVariationButton");
		oPieces.iSwitchVariationImage = oPieces.oSwitchVariationButton.GetComponent<Image>();
		Btn("Delete", oSelected.transform, oPieces, "DestroySelected");
		Btn("MoveUp", oSelected.transform, oPieces, "MoveY", 0.5f);
		Btn("MoveDown", oSelected.transform, oPieces, "MoveY", -0.5f);
		oPieces.oBounciness = Sld("PieceBounciness", oSelected.transform, oPieces, "BounciessChanged");
		oPieces.oFriction = Sld("PieceFriction", oSelected.transform, oPieces, "FrictionChanged");
		oPieces.oSpeed = Sld("PieceSpeed", oSelected.transform, oPieces, "SpeedChanged");
		// Piece speed may go negative, down to -1; the other sliders keep their defaults.
		oPieces.oSpeed.minValue = -1;
		// The parent of BounceSlider is PhysicsPanel, so swipes are locked over the whole physics
		// panel.
		Add<LockSwipe>(oPhysics.BounceSlider.transform.parent.gameObject);

		// Joysticks and their places for either hand.
		GameObject oMoveParent = Go("MovementJoystickParent", tCanvas);
		// Right-hand spot at (1700, 200) and left-hand spot at (220, 200). RightPosition and
		// LeftPosition below repeat the same coordinates so SwapControlMethods can move the sticks
		// between them.
		GameObject oMoveStick = Go("MovementJoystick", oMoveParent.transform, true, 1700, 200);
		MovementJoystick oMove = Add<MovementJoystick>(oMoveStick);
		oMove.oGridCameraAxis = oAxis;
		oSwipe.oMovementJoystickRight = oMove;
		oMainCamera.GetComponent<CameraZoom>().oMovementJoystickRight = oMove;
		GameObject oCameraParent = Go("CameraJoystickParent", tCanvas);
		GameObject oCameraStick = Go("CameraJoystick", oCameraParent.transform, true, 220, 200);
		HiddenJoystick oHidden = Add<HiddenJoystick>(Go("HiddenJoystick", oCameraParent.transform));
		// Both joystick parts start hidden at (150, 150).
		oHidden.Joystick_Base = Go("JoystickBase", oHidden.transform, false, 150, 150);
		oHidden.Joystick_Stick = Go("JoystickStick", oHidden.transform, false, 150, 150);
		oHidden.ES = oEvents;
		oHidden.oMainCamera = oPivot;
		oSwap.SwipeCamera = oSystem;
		oSwap.JoystickCameraStick = oCameraStick;
		oSwap.JoystickPiecemovement = oMoveStick;
		oSwap.JoystickCameraParent = oCameraParent;
		oSwap.JoystickPiecemovParent = oMoveParent;
		oSwap.oExternalfiles = oFiles;
		oSwap.RightPosition = Go("RightPosition", tCanvas, true, 1700, 200);
		oSwap.LeftPosition = Go("LeftPosition", tCanvas, true, 220, 200);

		UI_AxisCube oCube = Add<UI_AxisCube>(Go("AxisCube", tCanvas));
		oCube.cameraPivot = oPivot;
		oCube.TransformTarget = oPivot;
		oCube.Default = new Material("") { name = "Default" };
		oCube.Selected = new Material("") { name = "Selected" };
		GameObject[] oFaces = new GameObject[6];
		string[] sFaces = { "XYb", "YZb", "ZXb", "XYf", "YZf", "ZXf" };
		for (int i = 0; i < 6; i++) Add<MeshRenderer>(oFaces[i] = Go(sFaces[i], oCube.transform));
		// The face names map to fields in order: the first three "b" faces, then the three "f"
		// faces.
		oCube.XYbObject = oFaces[0]; oCube.YZbObject = oFaces[1]; oCube.ZXbObject = oFaces[2];
		oCube.XYfObject = oFaces[3]; oCube.YZfObject = oFaces[4]; oCube.ZXfObject = oFaces[5];

		// Pause menu.
		UI_PauseMenu oPause = Add<UI_PauseMenu>(Go("PauseMenuControl", tCanvas));
		Btn("PauseButton", oHide.transform, oPause, "OpenMenu");
		GameObject oPauseMenu = Go("PauseMenu", tCanvas, false);
		GameObject oAchvWindow = Go("AchievementsWindow", tCanvas, false);
		oPause.oHidePanel = oHide;
		oPause.oStartRunButton = oStart.gameObject;
		oPause.oPauseMenu = oPauseMenu;
		oPause.oAchievements = oAchvWindow;
		oPause.oExternalFiles = oFiles;
		oPause.oPlayerControl = oPlayer;
		oPause.oSwipeCamera = oSwipe;
		Btn("Reset", oPauseMenu.transform, oPause, "UI_ResetButton");
		Btn("Close", oPauseMenu.transform, oPause, "CloseMenu");
		Btn("Load", oPauseMenu.transform, oPlayer, "UILoad");
		Btn("AchievementsButton", oPauseMenu.transform, oPause, "AchievementsButton");
		// The three control schemes pass 0, 1 and 2, and the host's click command can select a
		// scheme by this number.
		Btn("ControlsNormal", oPauseMenu.transform, oSwap, "SwapControlsButtons", 0);
		Btn("ControlsJoystickAndSwipe", oPauseMenu.transform, oSwap, "SwapControlsButtons", 1);
		Btn("ControlsTwinSticks", oPauseMenu.transform, oSwap, "SwapControlsButtons", 2);
		Toggle oLeft = Add<Toggle>(Go("LeftHand", oPauseMenu.transform));
		oLeft.onValueChanged.AddPersistentListener(oSwap, "SwapLeftHandMode");
		// Pause menu and control swapper share the same toggle.
		oPause.oLeftHand = oLeft;
		oSwap.oLeftHand = oLeft;
		oAchievements.oAchievementPanel = AchievementList("AchievementPanel", oAchvWindow.transform);
		Btn("CloseAchievements", oAchvWindow.transform, oPause, "CloseAchievementsButton");
		oPlayer.oPauseMenuScript = oPause;

		// Run screens.
		GameObject oScore = Go("ScorePanel", tCanvas, false);
		oBall.ScorePanel = oScore;
		oPlayer.ScorePanel = oScore;
		oBall.oUIScores = Scores(oScore.transform);
		(oBall.oVelocityTimeGraph, oBall.oVelocityTimeGraphSeries) = Graph(tCanvas, false);
		UI_GraphMarker oMarker = Add<UI_GraphMarker>(Go("GraphMarker", oBall.oVelocityTimeGraph.transform));
		foreach (string s in new[] { "SpeedMarker", "DistanceMarker", "AirtimeMarker", "PiecesMarker" }) oMarker.oMarkers.Add(Go(s, oMarker.transform, false));
		oBall.oGraphMarker = oMarker;
		oBall.oGraphSliderLine = Rect("GraphSliderLine", oBall.oVelocityTimeGraph.transform, 2, 100);
		// The run slider sits on the end panel, which shows during the run: closing the panel hides it.
		GameObject oEnd = Go("EndOfRunMessage", tCanvas, false);
		oBall.oRunSlider = Scroll("RunSlider", oEnd.transform);
		oBall.oRunSlider.onValueChanged.AddPersistentListener(oBall, "RunSliderChange");
		oBall.oRunSliderBackgroundImage = Add<Image>(Go("RunSliderBackground", oBall.oRunSlider.transform));
		oBall.oSwitchCamera = Btn("SwitchCamera", tCanvas, oBall, "SwitchCameraButton");
		oBall.oSwitchCamera.gameObject.SetActive(false);
		oBall.oGeneralAchvObject = Go("GeneralAchv", tCanvas, false);
		// A 2×2 sprite covering the whole texture, pivoted at its centre.
		oBall.oAchvBackgrnd = Sprite.Create(new Texture2D(2, 2), new UnityEngine.Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f));
		// FreezeAll is passed in as the constraint set that stops a ball.
		oBall.oStatic = RigidbodyConstraints.FreezeAll;

		DisplayMetrics oDisplay = Add<DisplayMetrics>(oEnd);
		oDisplay.oMetrics = oMetrics;
		oDisplay.BallControlObject = oControl;
		EndRunPanel oEndPanel = Add<EndRunPanel>(oEnd);
		UI_HideGUI oHideGUI = Add<UI_HideGUI>(oEnd);
		oHideGUI.oGUIToHide = oEnd;
		oHideGUI.oBallControl = oBall;
		oHideGUI.oEndRunPanel = oEndPanel;
		oPlayer.oEndRunPanel = oEndPanel;
		oEndPanel.oPlayerControl = oPlayer;
		oEndPanel.oNotification = oNotify;
		// The run stats panel starts shown and the moment stats panel starts hidden. ViewStats
		// starts hidden while ViewTrack is shown.
		oEndPanel.oRunStatsPanel = Go("RunStats", oEnd.transform);
		oDisplay.MaxSpeedText = Label("MaxSpeed", oEndPanel.oRunStatsPanel.transform);
		oDisplay.AverageSpeedText = Label("AverageSpeed", oEndPanel.oRunStatsPanel.transform);
		oEndPanel.oMomentStatsPanel = Go("MomentStats", oEnd.transform, false);
		oEndPanel.oGraph = oBall.oVelocityTimeGraph.gameObject;
		oEndPanel.oScrollBar = oBall.oRunSlider.gameObject;
		Btn("ViewTrack", oEnd.transform, oEndPanel, "ShowTrackButton");
		oEndPanel.oViewStats = Btn("ViewStats", oEnd.transform, oEndPanel, "ShowStatsButton").gameObject;
		oEndPanel.oViewStats.SetActive(false);
		oEndPanel.oInputRunName = Go("InputRunName", oEnd.transform);
		oEndPanel.oRunName = Add<InputField>(Go("RunNameField", oEndPanel.oInputRunName.transform));
		oEndPanel.oSaveButton = Btn("SaveButton", oEnd.transform, oEndPanel, "SaveButton").gameObject;
		oEndPanel.oSavedText = Label("SavedText", oEnd.transform, "Saved!").gameObject;
		oEndPanel.oSavedText.SetActive(false);
		Btn("CloseEndRun", oEnd.transform, oHideGUI, "HideGUI");
		// This button calls SetActive(true) directly on the run name row, with no script in
		// between.
		oBall.oSaveRunButton = Btn("SaveRunButton", tCanvas, oEndPanel.oInputRunName, "SetActive", true);

		oBall.ControlObject = oControl;
		oBall.BallPrefab = BallPrefab(oPhysics.BallMaterial);
		oBall.BallSpawner = oSpawner;
		oBall.oEndOfRunMessage = oEnd;
		oBall.oPieceControl = oPieces;
		oBall.oPlayerControl = oPlayer;
		oBall.tGrid = tGrid;
		oBall.oBallDropGuide = oDropGuide;
		oBall.oMetrics = oMetrics;
		oBall.oMainCamera = oMainCamera;
		oBall.oAchievements = oAchievements;
		oBall.GlobalPhysicsScript = oPhysics;
		oBall.oNotificationObject = oNotify;
	}

	// ---------------------------------------------------------------- scene 2: run linker

	static void RunLinker()
	{
		var (oMainCamera, oPivot) = CameraRig(new Vector3(30, 0, 0));
		Sounds();
		GameObject oGuide = Go("BallDropGuide");
		Add<LineRenderer>(oGuide);
		Add<BallDropGuide>(oGuide);
		GameObject oBounds = Go("RLBounds", null, true, 0, -40, 0);
		Add<BoxCollider>(oBounds);
		Add<RLBallBounds>(oBounds);

		// Holds the same floor, spawner and goal offsets as the builder's Grid, stored as an asset
		// for LoadRun.
		GameObject oGridPrefab = Go("RunGrid");
		Add<MeshCollider>(Go("HorizontalPlane", oGridPrefab.transform, true, 0, -5, 0));
		Go("Ball Spawner", oGridPrefab.transform, true, 0, 4.5f, 0);
		GameObject oTin = Go("Tin", Go("Tin_Goal", oGridPrefab.transform, true, 0, -5.5f, 0).transform);
		oTin.tag = "Goal";
		Add<MeshCollider>(oTin);
		Engine.MakeAsset(oGridPrefab);

		GameObject oControl = Go("ControlObject");
		Transform tCanvas = Go("Canvas").transform;
		Metrics oMetrics = Add<Metrics>(oControl);
		RLBallControl oBall = Add<RLBallControl>(oControl);
		LoadRun oLoad = Add<LoadRun>(oControl);
		// No PlayerControl exists in this scene, so the panel gets null.
		GlobalPhysics oPhysics = PhysicsPanel(oControl, tCanvas, null);
		Notify oNotify = Notification(tCanvas);
		RLCameraPivot oFollow = Add<RLCameraPivot>(oPivot);
		oFollow.CameraObject = oPivot;
		oFollow.oRLBallControl = oBall;

		oLoad.oGridPrefab = oGridPrefab;
		oLoad.oRLBallControl = oBall;
		oLoad.oGlobalPhysics = oPhysics;
		// Pieces built without gizmos.
		oLoad.oPiecesPrefabs = PiecePrefabs(false);
		oLoad.oRunName = Label("RunName", tCanvas);
		oLoad.oNotify = oNotify;

		GameObject oHideAtEnd = Go("HideAtEnd", tCanvas);
		oBall.oHideAtEnd = oHideAtEnd;
		Btn("SwitchCamera", oHideAtEnd.transform, oBall, "SwitchCameraButton");
		Btn("Close", tCanvas, oLoad, "CloseRunButton");
		GameObject oScore = Go("ScorePanel", tCanvas, false);
		oBall.ScorePanel = oScore;
		oBall.oUIScores = Scores(oScore.transform);
		oBall.oBallStatsText = Label("BallStats", tCanvas);
		(oBall.oVelocityTimeGraph, oBall.oVelocityTimeGraphSeries) = Graph(tCanvas, true);
		oBall.oRunSlider = Scroll("RunSlider", tCanvas);
		oBall.oRunSlider.onValueChanged.AddPersistentListener(oBall, "RunSliderChange");
		oBall.oRunSliderBackgroundImage = Add<Image>(Go("RunSliderBackground", oBall.oRunSlider.transform));
		// Only four fireworks here, numbered 1 to 4.
		for (int i = 1; i <= 4; i++) oBall.oFireworks.Add(Fireworks(i));
		oBall.oStatic = RigidbodyConstraints.FreezeAll;
		oBall.BallPrefab = BallPrefab(oPhysics.BallMaterial);
		oBall.oBallDropGuide = oGuide;
		oBall.oMetrics = oMetrics;
		oBall.oMainCamera = oMainCamera;
		oBall.oLoadRun = oLoad;

		GameObject oEnd = Go("EndOfRunMessage", tCanvas, false);
		DisplayMetrics oDisplay = Add<DisplayMetrics>(oEnd);
		oDisplay.oMetrics = oMetrics;
		oDisplay.BallControlObject = oControl;
		oDisplay.MaxSpeedText = Label("MaxSpeed", oEnd.transform);
		oDisplay.AverageSpeedText = Label("AverageSpeed", oEnd.transform);
		Btn("Restart", oEnd.transform, oLoad, "Restart");
		Btn("Close", oEnd.transform, oLoad, "CloseRunButton");
		// Three listeners run in order when this is clicked: the ball script is told first, then
		// the end panel hides, then the slider. The host's click invokes all three together.
		Button oCloseEnd = Btn("CloseEndRun", oEnd.transform, oBall, "EndRunScreenHidden");
		oCloseEnd.onClick.AddPersistentListener(oEnd, "SetActive", false);
		oCloseEnd.onClick.AddPersistentListener(oBall.oRunSlider.gameObject, "SetActive", false);
		oBall.oEndOfRunMessage = oEnd;
	}
}

// The builders of the first scene, Login and GameContent: the objects and field values their scripts use.
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>The first scene: the loader, with the loading overlay and the error notice that live on.</summary>
		[Scene]
		public static void Loader()
		{
			// The tags "Loading" and "ErrorNotice" must be defined in the project; assigning an
			// undefined tag throws.
			var loading = Obj("LoadingController").Tagged("Loading");
			var lc = loading.AddComponent<LoadingController>();
			lc.Holder = Ui("Holder", loading);
			lc.Symbol = Add<Image>("Symbol", lc.Holder).gameObject;
			lc.TextLoading = Text("TextLoading", lc.Holder);
			lc.Ref = (RectTransform)Ui("Ref", lc.Holder).transform;
			lc.Ref.sizeDelta = new Vector2(400, 20);
			lc.Mask = (RectTransform)Ui("Mask", lc.Holder).transform;

			var notice = Obj("ErrorNoticeController").Tagged("ErrorNotice");
			var ec = notice.AddComponent<ErrorNoticeController>();
			ec.Mask = (RectTransform)Ui("Mask", notice).transform;
			ec.Mask.sizeDelta = new Vector2(0, 40);
			ec.ErrorText = Text("ErrorText", ec.Mask.gameObject);

			// AddComponent runs Awake at once, so this comes last: any lookup in its Awake finds
			// the overlay and the notice already built.
			Obj("LoadLoginScene").AddComponent<LoadLoginScene>();
		}

		[Scene]
		public static void Login()
		{
			var canvas = Ui("Canvas");
			var login = Obj("LoginScript").AddComponent<LoginScript>();
			// PlayerPrefRememberMe is the PlayerPrefs key name, not a value.
			login.EditorTestVersion = "1.0";
			login.PlayerPrefRememberMe = "RememberMe";
			login.EventSystem = Obj("EventSystem");
			login.InputUsername = Field("InputUsername", canvas);
			login.InputPassword = Field("InputPassword", canvas);
			login.ToggleRemember = Add<Toggle>("ToggleRemember", canvas);
			login.LabelVersion = Text("LabelVersion", canvas);
			login.LabelVersion.fontSize = 20;
			login.LabelVersion.gameObject.AddComponent<fontFollowResolution>();
			login.UpdateButton = Button("UpdateButton", canvas);
			login.ExitButton = Button("ExitButton", canvas);
			login.ClearCacheButton = Button("ClearCacheButton", canvas);
			login.BGM = Bgm();
		}

		[Scene]
		public static void GameContent()
		{
			// Built here directly rather than through Table.Camera, which would also create a
			// canvas. z -10 keeps the colliders at z -2 and 2 in front of it.
			var camera = Obj("Main Camera").Tagged("MainCamera").At(0, 0, -10);
			camera.AddComponent<Camera>();
			var canvas = Ui("Canvas");
			var select = Obj("GameSelectionScript").AddComponent<GameSelectionScript>();
			select.EventSystem = Obj("EventSystem");
			select.TextBalance = Text("TextBalance", canvas);
			select.TextUsername = Text("TextUsername", canvas);
			select.PlayButton = Button("PlayButton", canvas);
			select.BGM = Bgm();
			Add<Image>("Glow", canvas).gameObject.AddComponent<AlphaPingPongEffect>();

			// The carousel: a tile for each game, the front that selects and the side where tiles fade.
			var rotation = Obj("ContentRotation");
			rotation.AddComponent<ContentRotation>();
			// Nine tiles, Game1 to Game9, with gameID equal to the number in the name.
			for (int id = 1; id <= 9; id++)
			{
				var tile = Obj("Game" + id, rotation);
				tile.AddComponent<ContentScript>().gameID = id;
				tile.AddComponent<Collider>();
				Obj("Icon", tile).AddComponent<SpriteRenderer>();
			}
			// The front trigger is at z -2, nearer the camera; the side trigger is at z 2, behind
			// the carousel.
			var front = Obj("FrontCollider").At(0, 0, -2).AddComponent<Collider>();
			front.isTrigger = true;
			var side = Obj("SpriteCollider").At(0, 0, 2);
			side.AddComponent<Collider>().isTrigger = true;
			side.AddComponent<SpriteCollider>();

			// The logo hanging on its chain.
			var logo = Obj("Logo").At(0, 3, 0);
			var body = logo.AddComponent<Rigidbody>();
			var motion = logo.AddComponent<LogoMotion>();
			motion.Audio = logo.AddComponent<AudioSource>();
			motion.chainEffect = Asset<AudioClip>("chainEffect");
			// Shader.Find finds only shaders that are included in the build.
			logo.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Unlit/Transparent"));
			logo.AddComponent<ApplyShader>();
			var chain = Obj("LogoJointMotion");
			var joint = chain.AddComponent<LogoJointMotion>();
			// The pivot is at y 4, one unit above the logo at y 3. The explosion sits at the same
			// point, with power 10 and radius 5.
			joint.fixedPivot = Obj("FixedPivot", chain).At(0, 4, 0);
			joint.chainPrefab = Prefab("Chain", typeof(Rigidbody), typeof(Collider));
			joint.logoFixedJoint = body;
			var explosion = Obj("ExplosionAtPosition").At(0, 4, 0).AddComponent<ExplosionAtPosition>();
			explosion.explodePower = 10;
			explosion.explodeRad = 5;
		}

		static InputField Field(string name, GameObject parent)
		{
			var input = Add<InputField>(name, parent);
			// An InputField shows and edits its text only through this child Text.
			input.textComponent = Text(name + "Text", input.gameObject);
			return input;
		}

		static GameObject Bgm()
		{
			var bgm = Prefab("BGM", typeof(AudioSource));
			// Disabled on the prefab, so every clone also starts with its source off.
			bgm.GetComponent<AudioSource>().enabled = false;
			return bgm;
		}
	}
}

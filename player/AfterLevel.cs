// After a level: the award and galaxy-end screens and the dance floor, as the prefabs the scripts load
// (AWARD_UI, GALAXY_END_SCREEN, DISCO) and the achievement icons (ach/<name>). Missing art is a blank
// placeholder.
using System.Linq;
using UnityEngine;

static partial class Scenes
{
	static partial void RegisterAfterLevel()
	{
		Resources.assets["AWARD_UI"] = Engine.Prefab(AwardScreen);
		Resources.assets["GALAXY_END_SCREEN"] = Engine.Prefab(GalaxyEndScreen);
		Resources.assets["DISCO"] = Engine.Prefab(Disco);
		foreach (string a in Level.Achievements) Resources.assets["ach/" + a] = Tex(a);
	}

	static Texture[] Textures(string name, int n) => Enumerable.Range(0, n).Select(i => (Texture)Tex(name + i)).ToArray();

	/// <summary>Anchors bound to the 2D camera on awake: a corner anchor and the stretched background.</summary>
	static UIAnchor[] Anchors(Transform t) => new[] { Add<UIAnchor>("ANCHOR", t), Obj("BACKGROUND", t, typeof(UIAnchor), typeof(UIStretch), typeof(UITexture)).GetComponent<UIAnchor>() };

	/// <summary>AWARD_UI (nwAwardUI): progress bars and label, the cups at their thresholds, the big cups,
	/// the character, the praise, its sound, the completion background and particles.</summary>
	static GameObject AwardScreen()
	{
		GameObject go = Obj("AWARD_UI", null, typeof(nwAwardUI), typeof(AudioSource));
		Transform t = go.transform;
		var a = go.GetComponent<nwAwardUI>();
		a.praise = Add<UILabel>("PRAISE", t);
		a.praiseH = Add<UILabel>("PRAISE HEADER", t);
		a.progressLabel = Add<UILabel>("PROGRESS", t);
		a.progressBars = new UIWidget[] { Add<UISprite>("PROGRESS BAR", t), Add<UISprite>("PROGRESS GLOW", t) };
		a.cupTextures = Enumerable.Range(0, 3).Select(i => Add<UITexture>("CUP" + i, t)).ToArray();
		a.bigCups = new[] { Add<UITexture>("BIG CUP", t), Add<UITexture>("BIG CUP SHINE", t) };
		a.awards = Textures("award", 3);
		a.characterTextures = Textures("character", 4);
		a.character = Add<UITexture>("CHARACTER", t);
		a.blinkingStuff = new UIWidget[] { Add<UILabel>("TAP NEXT", t) };
		a.cupSound = new AudioClip("cup", 2f);
		a.galaxySound = new AudioClip("award", 2f);
		a.galaxyCompleteParticles = Add<ParticleSystem>("COMPLETE FX", t);
		a.awardBG = Add<UITexture>("AWARD BG", t);
		a.anchors = Anchors(t);
		return go;
	}

	/// <summary>GALAXY_END_SCREEN (nwGalaxyEndScreen): score, stars and time, the character, the cup,
	/// the galaxy's title.</summary>
	static GameObject GalaxyEndScreen()
	{
		var e = Add<nwGalaxyEndScreen>("GALAXY_END_SCREEN");
		Transform t = e.transform;
		e.score = Add<UILabel>("SCORE", t);
		e.stars = Add<UILabel>("STARS", t);
		e.time = Add<UILabel>("TIME", t);
		e.characterTextures = Textures("character", 4);
		e.character = Add<UITexture>("CHARACTER", t);
		e.cupTextures = Textures("cup", 3);
		e.cupAward = Add<UITexture>("CUP", t);
		e.cupAward_add = Add<UITexture>("CUP GLOW", t);
		e.galaxyCompleteLabel = Add<UILabel>("GALAXY COMPLETE", t);
		e.anchors = Anchors(t);
		return e.gameObject;
	}

	/// <summary>DISCO (discoScript): the dance-floor material, the camera's pull-back curve and the
	/// lights that slide in.</summary>
	static GameObject Disco()
	{
		var d = Add<discoScript>("DISCO");
		d.acrv = new AnimationCurve(new Keyframe(0, 0), new Keyframe(2, 1));
		d.discoMaterial = Mat("disco", "nw/disco");
		d.tweener = Tw<TweenPosition>(Off(Obj("DISCO LIGHTS", d.transform, typeof(Light))));
		d.tweener.from = new Vector3(0, 10, 0);
		return d.gameObject;
	}
}

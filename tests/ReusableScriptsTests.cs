/*
 * Exercises the reusable gameplay scripts one at a time: an NPC's damage and network state, the
 * FXShader wave and texture-coordinate maths, skeleton drawing, walking, animation speed, turning,
 * timed destruction, the Util helpers, random ranges and the SoundManager. Most tests call
 * Play.Fresh(false), build GameObjects by hand, then advance time with Play.Frames or Play.Seconds
 * before asserting. The worked numbers rely on a frame of 0.02 s, which the turning test pins
 * down: 90 degrees per second reaches 18 degrees after ten frames. The helpers below create
 * children, find objects by name and compare vectors by distance.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ReusableScriptsTests
{
	/// <summary>
	/// Records the GetHit and Die calls that reach this GameObject, in arrival order, with the
	/// damage each carried.
	/// </summary>
	public class HitLog : MonoBehaviour
	{
		public List<string> got = new List<string>();
		public void GetHit(int dmg) => got.Add("GetHit " + dmg);
		public void Die(int dmg) => got.Add("Die " + dmg);
	}

	/// <summary>
	/// Creates a named GameObject under parent at the given world position.
	/// </summary>
	static GameObject Child(string name, GameObject parent, Vector3 position)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.position = position;
		return go;
	}

	/// <summary>
	/// Scans every GameObject in the scene and keeps exact name matches, so callers must include
	/// the "(Clone)" suffix that instances carry.
	/// </summary>
	static GameObject[] Named(string name) => Object.FindObjectsOfType(typeof(GameObject)).Cast<GameObject>().Where(g => g.name == name).ToArray();

	/// <summary>
	/// Compares by distance rather than per component, so one tolerance covers all three axes; the
	/// message shows both vectors on failure.
	/// </summary>
	static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.001f) =>
		Assert.True((expected - actual).magnitude < tolerance, "expected " + expected + " but was " + actual);

	/// <summary>
	/// Lifts 2D texture coordinates to z = 0 so they share the 3D check and its default tolerance.
	/// </summary>
	static void Near(Vector2 expected, Vector2 actual) => Near(new Vector3(expected.x, expected.y, 0), new Vector3(actual.x, actual.y, 0));

	[Fact]
	public void NpcOnServerTakesDamageSplattersAndTellsItsScripts()
	{
		Play.Fresh(false);
		// Tries ports upward from 25731 until the server starts or 25800 is reached, so a port
		// already held does not fail the test; the assertion then checks that a server really
		// runs.
		int port = 25731;
		while (Network.InitializeServer(1, port) != NetworkConnectionError.NoError && port < 25800)
			port++;
		Assert.True(Network.isServer);
		GameObject go = new GameObject("Zombie");
		go.transform.position = new Vector3(3, 0, 4);
		go.AddComponent(typeof(NetworkView));
		NPC npc = (NPC)go.AddComponent(typeof(NPC));
		HitLog log = (HitLog)go.AddComponent(typeof(HitLog));
		// The blood prefab is made inside Engine.Assets, and the name "Blood(Clone)" below matches
		// only its instances.
		Engine.Assets(() => npc.bloodSplatter = new GameObject("Blood"));

		// 30 damage leaving 70 means health starts at 100; the hit reports GetHit, keeps the
		// attacker position and spawns one splatter one unit above the NPC, at (3, 1, 4).
		npc.GetHurt(30, new Vector3(1, 0, 1));
		Play.Frames(1);
		Assert.Equal(70, npc.health);
		Assert.Equal(new[] { "GetHit 30" }, log.got);
		Assert.Equal(new Vector3(1, 0, 1), npc.GetAttackerPos());
		Near(new Vector3(3, 1, 4), Assert.Single(Named("Blood(Clone)")).transform.position);

		// The remaining 70 takes health to exactly 0, which reports Die instead of GetHit and
		// still spawns a second splatter.
		npc.GetHurt(70, Vector3.zero);
		Assert.Equal(0, npc.health);
		Assert.Equal(new[] { "GetHit 30", "Die 70" }, log.got);
		Assert.Equal(2, Named("Blood(Clone)").Length);
	}

	[Fact]
	public void NpcOnClientInterpolatesTowardStreamedState()
	{
		Play.Fresh(false);
		// Owner only writes state and Remote only reads it; only Remote gets OnNetworkInstantiate,
		// after which it must sit on layer 9.
		NPC owner = (NPC)new GameObject("Owner").AddComponent(typeof(NPC));
		NPC remote = (NPC)new GameObject("Remote").AddComponent(typeof(NPC));
		remote.OnNetworkInstantiate(default);
		Assert.Equal(9, remote.gameObject.layer);
		// Copies the owner's transform, health and animation into a stream and hands the written
		// bytes to the remote as a fresh stream to read.
		void Send(Vector3 position, int health, int ani)
		{
			owner.transform.position = position;
			owner.transform.rotation = Quaternion.Euler(0, 90, 0);
			owner.health = health;
			owner.curAni = ani;
			BitStream written = new BitStream(null);
			owner.OnSerializeNetworkView(written, default);
			remote.OnSerializeNetworkView(new BitStream(written.data), default);
		}
		Vector3 a = new Vector3(2, 0, 0), b = new Vector3(2, 0, 4);
		Play.Frames(5);
		Send(a, 80, 3);
		// Health, animation and rotation apply at once on receipt, while position, checked below,
		// is smoothed over frames.
		Assert.Equal((80, 3), (remote.health, remote.curAni));
		Assert.True(Quaternion.Euler(0, 90, 0) == remote.transform.rotation);
		Play.Frames(5);
		Send(b, 60, 1);
		// Three frames after the second state the remote should stand 40 % of the way from a to b,
		// at (2, 0, 1.6); ten frames later it has arrived at b.
		Play.Frames(3);
		Near(a + (b - a) * 0.4f, remote.transform.position, 0.01f);
		Play.Frames(10);
		Near(b, remote.transform.position);
	}

	[Fact]
	public void FxShaderTextureCoordinateModifiers()
	{
		Play.Fresh(false);
		// At time 1 a rotation of 90 turns coordinates 90 degrees clockwise about the centre (0.5,
		// 0.5), so (1, 0.5) goes to (0.5, 0) and (0.5, 1) to (1, 0.5).
		Time.time = 1;
		Vector2[] rotated = FXShader.tcRotate(new[] { new Vector2(1, 0.5f), new Vector2(0.5f, 1) }, 90);
		Near(new Vector2(0.5f, 0), rotated[0]);
		Near(new Vector2(1, 0.5f), rotated[1]);
		Time.time = 2;
		// Scrolling adds rate times time: (0.1, 0.2) + (0.5 · 2, −0.25 · 2) = (1.1, −0.3).
		Near(new Vector2(1.1f, -0.3f), FXShader.tcScroll(new[] { new Vector2(0.1f, 0.2f) }, 0.5f, -0.25f)[0]);
		// A square wave with base 1 and amplitude 1 at phase 0.25 gives 2, and coordinates shrink
		// toward the centre by that factor: (1, 1) to (0.75, 0.75) and (0, 0.5) to (0.25, 0.5).
		Vector2[] stretched = FXShader.tcStretch(new[] { new Vector2(1, 1), new Vector2(0, 0.5f) }, WaveForm.square, 1, 1, 1, 0.25f);
		Near(new Vector2(0.75f, 0.75f), stretched[0]);
		Near(new Vector2(0.25f, 0.5f), stretched[1]);
		// Turbulence with amplitude 0.5 shifts u by 0.5 · sin(2.25π) and moves v from 1 to 1.5 for
		// this input.
		Near(new Vector2(0.5f + 0.5f * Mathf.Sin(2.25f * (float)System.Math.PI), 1.5f), FXShader.tcTurbulence(new[] { new Vector2(0.5f, 1) }, 0.5f, 1, 0)[0]);
	}

	[Fact]
	public void FxShaderWavesDriveVerticesAndColours()
	{
		Play.Fresh(false);
		Time.time = 2;
		// Every case uses base 10, amplitude 2, frequency 1 at time 2, so only the phase picks the
		// point in the cycle: sinus peaks at 12 at 0.25, triangle climbs from 8 at 0 to 12 at 0.5,
		// square gives 12 at 0.25 and 8 at 0.75, sawtooth gives 10 + 2 · 0.75 = 11.5 at 0.75 and
		// the inverse 10 + 2 · (1 − 0.25) = 11.5 at 0.25.
		var cases = new (WaveForm wave, float phase, float expected)[]
		{
			(WaveForm.sinus, 0.25f, 12), (WaveForm.sinus, 0.5f, 10),
			(WaveForm.triangle, 0, 8), (WaveForm.triangle, 0.25f, 10), (WaveForm.triangle, 0.5f, 12), (WaveForm.triangle, 0.75f, 10),
			(WaveForm.square, 0.25f, 12), (WaveForm.square, 0.75f, 8),
			(WaveForm.sawtooth, 0, 10), (WaveForm.sawtooth, 0.75f, 11.5f),
			(WaveForm.inverseSawtooth, 0.25f, 11.5f),
		};
		foreach (var c in cases)
			Assert.Equal(c.expected, FXShader.Eval(c.wave, 10, 2, 1, c.phase), 4);
		// Frequency scales time plus phase: (2 + 1.5) · 0.5 = 1.75, whose fraction 0.75 gives 10 +
		// 2 · 0.75 = 11.5.
		Assert.Equal(11.5f, FXShader.Eval(WaveForm.sawtooth, 10, 2, 0.5f, 1.5f), 4);
		// Noise is random, so 200 samples are only checked to stay within base ± amplitude and to
		// reach below 9 and above 11.
		float[] noise = Enumerable.Range(0, 200).Select(i => FXShader.Eval(WaveForm.noise, 10, 2, 1, 0)).ToArray();
		Assert.All(noise, n => Assert.InRange(n, 8f, 12f));
		Assert.Contains(noise, n => n < 9);
		Assert.Contains(noise, n => n > 11);

		Vector3[] verts = { new Vector3(1, 0, 0), new Vector3(0, 2, 0) };
		Vector3[] normals = { new Vector3(0, 1, 0), new Vector3(1, 0, 0) };
		// A sawtooth with base 0 and amplitude 1 moves each vertex along its normal, with the
		// spread of 0.25 offsetting the phase by position: (1, 0, 0) rises 0.25 along y and (0, 2,
		// 0), twice as far out, moves 0.5 along x.
		Vector3[] waved = FXShader.vertWave(verts, normals, WaveForm.sawtooth, 0, 1, 1, 0, 0.25f);
		Near(new Vector3(1, 0.25f, 0), waved[0]);
		Near(new Vector3(0.5f, 2, 0), waved[1]);
		// PointOnWave must agree with vertWave vertex by vertex for the same wave.
		for (int i = 0; i < 2; i++)
			Assert.Equal(waved[i], FXShader.PointOnWave(verts[i], normals[i], WaveForm.sawtooth, 0, 1, 1, 0, 0.25f));

		// The incoming colours are all zero; every channel, alpha included, must become 0.2 + 0.4
		// · 0.25 = 0.3.
		Color[] colours = FXShader.rgbGen(new Color[2], WaveForm.sawtooth, 0.2f, 0.4f, 1, 0.25f);
		Assert.Equal(2, colours.Length);
		Assert.All(colours, c => Assert.True(System.Math.Abs(c.r - 0.3f) < 1e-4f && c.r == c.g && c.g == c.b && c.b == c.a));
	}

	[Fact]
	public void FxShaderSetsAlphaOnOwnMaterialsDownTheHierarchy()
	{
		Play.Fresh(false);
		Material shared = new Material { color = new Color(0.2f, 0.4f, 0.6f, 1) };
		GameObject root = new GameObject("Root");
		GameObject middle = Child("Middle", root, Vector3.zero);
		GameObject leaf = Child("Leaf", middle, Vector3.zero);
		// Middle gets no renderer, so the call must walk past it to reach Leaf.
		foreach (GameObject go in new[] { root, leaf })
			((Renderer)go.AddComponent(typeof(MeshRenderer))).material = shared;
		// Each renderer should end with its own material instance at alpha 0.25 with the other
		// channels kept, while the shared material stays opaque.
		FXShader.SetMaterialAlpha(root.transform, 0.25f);
		foreach (GameObject go in new[] { root, leaf })
		{
			Material own = go.renderer.material;
			Assert.NotSame(shared, own);
			Assert.Equal(0.25f, own.color.a);
			Assert.Equal(0.4f, own.color.g);
		}
		Assert.Equal(1f, shared.color.a);
	}

	[Fact]
	public void ShowSkeletonDrawsEveryParentChildLink()
	{
		Play.Fresh(false);
		GameObject hips = new GameObject("Hips");
		hips.transform.position = new Vector3(0, 1, 0);
		GameObject spine = Child("Spine", hips, new Vector3(0, 2, 0));
		GameObject head = Child("Head", spine, new Vector3(0, 3, 0));
		GameObject leg = Child("Leg", hips, new Vector3(1, 0, 0));
		ShowSkeleton skeleton = (ShowSkeleton)hips.AddComponent(typeof(ShowSkeleton));
		// After two frames Debug.lines holds one line per parent-child link, each subtree in full
		// before the next sibling.
		Play.Frames(2);
		Vector3 p(GameObject g) => g.transform.position;
		Assert.Equal(new[] { (p(hips), p(spine)), (p(spine), p(head)), (p(hips), p(leg)) }, Debug.lines);

		Gizmos.drawn.Clear();
		// The gizmos draw the same three links, from child to parent as the Head–Spine line shows,
		// plus one sphere per joint: four for Hips, Spine, Head and Leg.
		skeleton.OnDrawGizmos();
		Assert.Equal(3, Gizmos.drawn.Count(d => d.StartsWith("line ")));
		Assert.Equal(4, Gizmos.drawn.Count(d => d.StartsWith("sphere ")));
		Assert.Contains("line " + p(head) + " " + p(spine), Gizmos.drawn);
	}

	[Fact]
	public void FpsWalkerWalksForwardAndJumpsBackToTheGround()
	{
		Play.Fresh(false);
		GameObject walker = new GameObject("Walker");
		walker.AddComponent(typeof(CharacterController));
		walker.AddComponent(typeof(FPSWalker));
		// Turned 90 degrees, forward is +x, so holding Vertical for 50 frames of 0.02 s must cover
		// 6 units along x, a speed of 6 per second.
		walker.transform.rotation = Quaternion.Euler(0, 90, 0);
		Play.Frames(2);
		Vector3 start = walker.transform.position;
		Input.Hold("Vertical", 1);
		Play.Frames(50);
		Input.Release("Vertical");
		Near(start + new Vector3(6, 0, 0), walker.transform.position, 0.01f);

		start = walker.transform.position;
		// One press must peak between 1.3 and 1.7 in height and bring the walker back to its
		// starting point within 60 frames.
		Input.Press("Jump");
		float highest = 0;
		for (int i = 0; i < 60; i++)
		{
			Play.Frames(1);
			highest = Mathf.Max(highest, walker.transform.position.y);
		}
		Assert.InRange(highest, 1.3f, 1.7f);
		Near(start, walker.transform.position);
	}

	[Fact]
	public void ChangeAnimSpeedSetsTheClipSpeedAndRemovesItself()
	{
		Play.Fresh(false);
		GameObject go = new GameObject("Runner");
		Animation animation = (Animation)go.AddComponent(typeof(Animation));
		animation.AddClip(new AnimationClip(), "run");
		animation.AddClip(new AnimationClip(), "idle");
		ChangeAnimSpeed change = (ChangeAnimSpeed)go.AddComponent(typeof(ChangeAnimSpeed));
		change.clipname = "run";
		change.newSpeed = 3;
		// One frame is enough for the script to set the named clip's speed, leave other clips at 1
		// and remove itself from the GameObject.
		Play.Frames(1);
		Assert.Equal(3f, animation["run"].speed);
		Assert.Equal(1f, animation["idle"].speed);
		Assert.Null(go.GetComponent(typeof(ChangeAnimSpeed)));
	}

	[Fact]
	public void YLookAtBallTurnsTowardTheBallAtItsSpeed()
	{
		Play.Fresh(false);
		Global.football = new GameObject("Ball").transform;
		Global.football.position = new Vector3(10, 0, 0);
		YLookAtBall look = (YLookAtBall)new GameObject("Keeper").AddComponent(typeof(YLookAtBall));
		// At 90 degrees per second each frame may add at most 90 · 0.02 = 1.8 degrees and never
		// turn back; after ten frames the yaw is 18, and after 60 frames the keeper has covered
		// the full 90 degrees to face the ball on +x.
		look.rotateSpeed = 90;
		float last = 0;
		for (int i = 1; i <= 60; i++)
		{
			Play.Frames(1);
			float yaw = look.transform.eulerAngles.y;
			Assert.InRange(yaw - last, 0f, 90 * Play.Frame + 0.001f);
			if (i == 10)
				Assert.Equal(18f, yaw, 2);
			last = yaw;
		}
		Near(new Vector3(1, 0, 0), look.transform.forward, 0.02f);
	}

	[Fact]
	public void TimedObjectDestructorDestroysAfterTimeOutKeepingDetachedChildren()
	{
		Play.Fresh(false);
		(GameObject, GameObject) Make(bool detach)
		{
			GameObject prefab = null;
			Engine.Assets(() =>
			{
				prefab = new GameObject("Timed");
				TimedObjectDestructor d = (TimedObjectDestructor)prefab.AddComponent(typeof(TimedObjectDestructor));
				d.timeOut = 0.5f;
				d.detachChildren = detach;
				new GameObject("Child").transform.parent = prefab.transform;
			});
			GameObject made = (GameObject)Object.Instantiate(prefab);
			return (made, made.transform.Find("Child").gameObject);
		}
		var (kept, keptChild) = Make(true);
		var (gone, goneChild) = Make(false);
		// 22 frames are 0.44 s, short of the 0.5 s timeout, so all four still exist; 6 more frames
		// reach 0.56 s, and a destroyed UnityEngine.Object converts to false.
		Play.Frames(22);
		Assert.True(kept && gone && keptChild && goneChild);
		Play.Frames(6);
		Assert.False(kept || gone || goneChild);
		// With detachChildren the child is left at the root and survives; without it the child
		// goes with its parent.
		Assert.True(keptChild);
		Assert.Null(keptChild.transform.parent);
	}

	[Fact]
	public void UtilComparesIntersectsAndFindsChildren()
	{
		// The tolerance is inclusive and order does not matter: a gap of 0.5 passes, 0.75 fails.
		Assert.True(Util.IsQuite(1, 1.5f, 0.5f));
		Assert.True(Util.IsQuite(1.5f, 1, 0.5f));
		Assert.False(Util.IsQuite(1, 1.75f, 0.5f));

		// Only x and z count: the line z = 2 meets the line x = z at (2, 0, 2), with y 0 though
		// the first line lies at height 5; parallel lines, both of slope 1, give Vector3.zero.
		Near(new Vector3(2, 0, 2), Util.GetPointOfIntersection2D(new Vector3(0, 5, 2), new Vector3(10, 5, 2), Vector3.zero, new Vector3(4, 0, 4)), 0.01f);
		Assert.Equal(Vector3.zero, Util.GetPointOfIntersection2D(Vector3.zero, new Vector3(10, 0, 10), new Vector3(0, 0, 5), new Vector3(10, 0, 15)));

		Play.Fresh(false);
		GameObject root = new GameObject("Root");
		GameObject hand = Child("Hand", Child("Arm", root, Vector3.zero), Vector3.zero);
		// The search reaches grandchildren, not only direct children, and returns null when no
		// node has the name.
		Assert.Same(hand.transform, Util.FindChildNode(root.transform, "Hand"));
		Assert.Null(Util.FindChildNode(root.transform, "Foot"));
	}

	[Fact]
	public void UtilYSmoothRotateTurnsTheShortWayThroughZero()
	{
		Play.Fresh(false);
		Play.Frames(1);
		Transform t = new GameObject("Turner").transform;
		// At 150 degrees per second each call turns 3 degrees; from 350 to 10 the short way is 20
		// degrees through 0, so yaw stays near that arc, 7 calls report turning, the last landing
		// on 10, and the eighth returns false.
		t.eulerAngles = new Vector3(0, 350, 0);
		int turns = 0;
		while (Util.YSmoothRotate(150, t, 10) && turns < 100)
		{
			turns++;
			float yaw = t.eulerAngles.y;
			Assert.True(yaw >= 349.9f || yaw <= 10.01f, "yaw " + yaw);
		}
		Assert.Equal(7, turns);
		Assert.Equal(10f, t.eulerAngles.y, 2);
		// A target 0.5 degrees off counts as reached: no turn and false; turning back toward 350
		// moves one step of 3 degrees, to 7.
		Assert.False(Util.YSmoothRotate(150, t, 10.5f));
		Assert.Equal(10f, t.eulerAngles.y, 2);
		Assert.True(Util.YSmoothRotate(150, t, 350));
		Assert.Equal(7f, t.eulerAngles.y, 2);
	}

	[Fact]
	public void RandomIntRangesIncludeBothEndsInEitherOrder()
	{
		Play.Fresh(false);
		HashSet<int> ordered = new HashSet<int>(), swapped = new HashSet<int>();
		List<float> floats = new List<float>();
		// 2000 draws make it practically certain that all three integers appear and that floats
		// come within 0.1 of both ends.
		for (int i = 0; i < 2000; i++)
		{
			ordered.Add(RandomInt.Range(1, 3));
			swapped.Add(RandomInt.Range(3, 1));
			floats.Add(RandomInt.Range(2f, 5f));
			floats.Add(RandomInt.Range(5f, 2f));
		}
		// Integer ranges include both ends, and swapped arguments give the same set.
		Assert.Equal(new[] { 1, 2, 3 }, ordered.OrderBy(x => x));
		Assert.Equal(new[] { 1, 2, 3 }, swapped.OrderBy(x => x));
		Assert.All(floats, f => Assert.InRange(f, 2f, 5f));
		Assert.True(floats.Min() < 2.1f && floats.Max() > 4.9f);
	}

	[Fact]
	public void SoundManagerCreatesTimedSoundObjectsOncePerClipUnlessMultiPlay()
	{
		Play.Fresh(false);
		AudioClip clip = new AudioClip { name = "kick", length = 2 };
		// Without multi-play a second request for a clip still playing adds nothing; the one
		// object is named from the clip, placed at the root at the given position and already
		// playing.
		SoundManager.CreateSound(clip, new Vector3(1, 2, 3), false);
		SoundManager.CreateSound(clip, new Vector3(1, 2, 3), false);
		GameObject first = Assert.Single(Named("sound_kick"));
		Assert.Null(first.transform.parent);
		Assert.Equal(new Vector3(1, 2, 3), first.transform.position);
		Assert.Same(clip, first.audio.clip);
		Assert.True(first.audio.isPlaying);

		// With multi-play a second object appears; these arguments are taken as rolloff 0.5 and
		// then volume 0.3.
		SoundManager.CreateSound(clip, 0.5f, 0.3f, Vector3.zero, true);
		AudioSource second = Named("sound_kick").Single(g => g != first).audio;
		Assert.Equal((0.3f, 0.5f), (second.volume, second.rolloffFactor));
		// Both objects outlive the 2 s clip at 2.4 s and are gone by 2.6 s, after which the clip
		// plays again without multi-play.
		Play.Seconds(2.4f);
		Assert.Equal(2, Named("sound_kick").Length);
		Play.Seconds(0.2f);
		Assert.Empty(Named("sound_kick"));
		SoundManager.CreateSound(clip, Vector3.zero, false);
		Assert.Single(Named("sound_kick"));
	}

	[Fact]
	public void SoundManagerVolumeAndStates()
	{
		Play.Fresh(false);
		// With no AudioListener in the scene the global volume is stored but the listener volume
		// is untouched; once one exists, values clamp to 0..100 and the listener gets volume /
		// 100.
		AudioListener.volume = 0.3f;
		SoundManager.SetGlobalVolume(50);
		Assert.Equal((50, 0.3f), (Global.volume, AudioListener.volume));
		new GameObject("Ears").AddComponent(typeof(AudioListener));
		SoundManager.SetGlobalVolume(-5);
		Assert.Equal((0, 0f), (Global.volume, AudioListener.volume));
		SoundManager.SetGlobalVolume(150);
		Assert.Equal((100, 1f), (Global.volume, AudioListener.volume));

		string[] names = { "background", "combat", "chestPuzzle", "ballPuzzle" };
		// Codes 0 to 3 map to the four states in order and back.
		for (int code = 0; code < 4; code++)
		{
			SoundManager.SetState(code);
			Assert.Equal(code, SoundManager.SoundStateToInt());
			Assert.Equal(names[code], SoundManager.SoundStateToString());
		}
		// An unknown code falls back to background.
		SoundManager.SetState(7);
		Assert.Equal(SoundState.background, SoundManager.soundState);
	}
}

/*
 * Exercises scene components by building GameObjects, advancing the host one frame or a span of
 * seconds at a time, and then checking component, renderer, audio and animator state. Small
 * helpers build positioned transforms, receivers that log the messages they get, materials, silent
 * clips and touches. ClickScene builds a shared camera-and-box layout for the click tests. Timing
 * checks use tolerances because the host advances in whole frames, so a span such as 0.25 s ends
 * on the next frame boundary; the FPS test's expected 30.00 implies 30 frames per second. Touches
 * set through Input.SetTouches stay in place for later frames until they are set again, and the
 * press-once test relies on this.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Core components on the engine stand-in (effects, curves, audio, clicks, IK, sensors), run through frames.
public class ComponentTests : EngineTest
{
	// Records the messages it gets.
	public class Receiver : MonoBehaviour
	{
		/// <summary>
		/// Filled in call order, so tests can compare the exact sequence of messages, such as Ping
		/// then Pong x from one click.
		/// </summary>
		public readonly List<string> Got = new List<string>();
		/// <summary>
		/// These private handlers are reached only by name through SendMessage; Pong records its
		/// string argument after a space.
		/// </summary>
		void Ping() { Got.Add("Ping"); }
		void Pong(string arg) { Got.Add("Pong " + arg); }
	}

	/// <summary>
	/// The parent is set before the position, so the given coordinates are world coordinates even
	/// under a moved parent; SkateboardIK's nested foot relies on this.
	/// </summary>
	static Transform At(string name, float x, float y, float z, Transform parent = null)
	{
		Transform t = new GameObject(name).transform;
		t.parent = parent;
		t.position = new Vector3(x, y, z);
		return t;
	}

	static Receiver Rx() { return new GameObject("rx").AddComponent<Receiver>(); }
	/// <summary>
	/// Builds the message entry that components send on events: the receiver's transform is the
	/// target and the method name is the message.
	/// </summary>
	static SendMessageObject Msg(Receiver rx, string m) { return new SendMessageObject { target = rx.transform, message = m }; }
	static Material Mat(Color c) { return new Material(Shader.Find("Diffuse")) { color = c }; }
	/// <summary>
	/// Sample count is seconds × 1000 at 1000 Hz mono, so the clip lasts exactly the given time;
	/// for example, Clip("b", 0.5f) holds 500 samples.
	/// </summary>
	static AudioClip Clip(string name, float seconds) { return AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false, false); }
	/// <summary>
	/// Inclusive range check with a default tolerance of 0.05.
	/// </summary>
	static void Near(float e, float a, float tol = 0.05f) { Assert.InRange(a, e - tol, e + tol); }
	/// <summary>
	/// The vector form is strict: the distance must be below tol, and the failure message shows
	/// both vectors.
	/// </summary>
	static void Near(Vector3 e, Vector3 a, float tol = 0.05f) { Assert.True(Vector3.Distance(e, a) < tol, e + " != " + a); }
	/// <summary>
	/// The defaults make a single tap that has ended, which is the only touch shape the click tests
	/// expect to trigger; other counts or phases are used to test rejection.
	/// </summary>
	static Touch Tap(float x, float y, int taps = 1, TouchPhase phase = TouchPhase.Ended)
	{
		return new Touch { position = new Vector2(x, y), tapCount = taps, phase = phase };
	}

	// ---- Jobs -------------------------------------------------------------------------------

	[Fact]
	public void PlayerEffects_fade_light_alpha_particles_and_trail_forward_then_reverse()
	{
		GameObject go = new GameObject("fx");
		Light light = go.AddComponent<Light>();
		light.intensity = 2f;
		MeshRenderer mesh = go.AddComponent<MeshRenderer>();
		mesh.material = Mat(new Color(1f, 1f, 1f, 0.8f));
		ParticleSystem ps = go.AddComponent<ParticleSystem>();
		ps.emissionRate = 20f;
		TrailRenderer trail = go.AddComponent<TrailRenderer>();
		trail.material = Mat(Color.white);
		PlayerEffect[] fx = { go.AddComponent<PlayerEffectLight>(), go.AddComponent<PlayerEffectMaterialColorAlpha>(),
			go.AddComponent<PlayerEffectParticleSystem>(), go.AddComponent<PlayerEffectTrailRenderer>() };
		foreach (PlayerEffect e in fx) e.PlayEffectForward();

		// After half a second, each faded value sits near the same fraction of its start, about
		// 0.46: intensity goes from 2 to 0.93, alpha from 0.8 to 0.37, and emission from 20 to
		// 9.3.
		Host.RunFor(0.5f);
		Near(0.93f, light.intensity, 0.1f);
		Near(0.37f, mesh.material.color.a);
		Assert.True(ps.isPlaying);
		Near(9.3f, ps.emissionRate, 0.7f);
		Near(0.47f, trail.time);

		// Reversing over 0.5 s ends with each effect switched off along with the component it
		// drove, and with the trail time at zero.
		foreach (PlayerEffect e in fx) e.PlayEffectReverse(0.5f);
		Host.RunFor(0.5f);
		Assert.False(light.enabled);
		Assert.False(mesh.enabled);
		Assert.True(ps.isStopped);
		Assert.False(trail.enabled);
		Assert.Equal(0f, trail.time);
		Assert.All(fx, e => Assert.False(e.enabled));
	}

	[Fact]
	public void ColorPingPong_goes_there_and_back_and_stops_and_starts_by_message()
	{
		MeshRenderer r = new GameObject("r").AddComponent<MeshRenderer>();
		r.material = Mat(Color.red);
		ColorPingPong p = Make<ColorPingPong>(c =>
		{
			c.targetRenderer = r;
			c.shaderColors = new[] { new ColorInterpolation { colorName = "_Color", color2 = Color.blue } };
		});

		// 0.25 s rounds up to 8 frames (about 0.267 s), so red falls to about 1 - 0.267 = 0.73 on
		// the way to blue.
		Host.RunFor(0.25f);
		Near(0.73f, r.material.color.r);
		// At about 1.27 s the colour is heading back: red near 0.25 and blue near 0.75 put it
		// about three quarters of the way to blue.
		Host.RunFor(1f);
		Near(0.25f, r.material.color.r);
		Near(0.75f, r.material.color.b);

		// Stopping by message disables the component and restores the starting colour at once,
		// within the same call.
		p.SendMessage("StopColorPingPong");
		Assert.False(p.enabled);
		Assert.Equal(Color.red, r.material.color);
		// Restarting begins again from red, so the first-quarter value repeats.
		p.SendMessage("StartColorPingPong");
		Host.RunFor(0.25f);
		Near(0.73f, r.material.color.r);
	}

	[Fact]
	public void ColorPingPongMulti_gives_every_renderer_the_colour_started_from_the_last_one()
	{
		MeshRenderer a = new GameObject("a").AddComponent<MeshRenderer>();
		a.material = Mat(Color.red);
		MeshRenderer b = new GameObject("b").AddComponent<MeshRenderer>();
		b.material = Mat(Color.green);
		ColorPingPongMulti m = Make<ColorPingPongMulti>(c =>
		{
			c.targetRenderers = new Renderer[] { a, b };
			c.shaderColors = new[] { new ColorInterpolation { colorName = "_Color", color2 = Color.blue } };
		});

		// Both renderers share one colour: green (the last renderer's) halfway to blue gives (0,
		// 0.5, 0.5), and a's red plays no part.
		Host.RunFor(0.5f);
		Assert.Equal(a.material.color, b.material.color);
		Near(new Vector3(0f, 0.5f, 0.5f), new Vector3(a.material.color.r, a.material.color.g, a.material.color.b));
		// Disabling puts that starting green on every renderer, including a.
		m.SendMessage("DisableComponent");
		Assert.Equal(Color.green, a.material.color);
		Assert.Equal(Color.green, b.material.color);
	}

	[Fact]
	public void CurveLerp_follows_the_third_point_then_arcs_to_the_asked_one_and_follows_it()
	{
		Transform target = new GameObject("target").transform;
		// All three points lie 5 units from the origin, which lets the test tell an arc apart from
		// a straight chord.
		List<Transform> points = new List<Transform> { At("p0", 5, 0, 0), At("p1", 0, 5, 0), At("p2", 0, 0, 5) };
		CurveLerpBehaviour c = Make<CurveLerpBehaviour>(x => { x.targetTransform = target; x.points = points; });
		// With no point requested yet, the first frame snaps the target onto the third point.
		Host.Frame();
		Near(points[2].position, target.position);

		c.LerpToPoint("p0");
		// Mid-move, the target is still at radius 5 yet over 1 unit from both ends, so it is on an
		// arc; the midpoint of a straight chord from (0,0,5) to (5,0,0) would sit about 3.54 from
		// the origin.
		Host.RunFor(0.15f);
		Near(5f, target.position.magnitude);
		Assert.True(Vector3.Distance(target.position, points[0].position) > 1f && Vector3.Distance(target.position, points[2].position) > 1f);
		// By 0.45 s the move has ended, and after that the target keeps tracking the point as it
		// moves.
		Host.RunFor(0.3f);
		Near(points[0].position, target.position);
		points[0].position = new Vector3(1, 2, 3);
		Host.Frame();
		Near(points[0].position, target.position);
	}

	[Fact]
	public void SplinesBezier_places_and_turns_the_target_along_the_closed_spline()
	{
		Transform parent = new GameObject("points").transform;
		// The points are made out of name order; the expected positions fit A, B, C and D at
		// ratios 0, 0.25, 0.5 and 0.75 around a closed loop.
		At("B", 10, 0, 0, parent); At("A", 0, 0, 0, parent); At("C", 10, 0, 10, parent); At("D", 0, 0, 10, parent);
		Transform target = new GameObject("target").transform;
		SplinesBezierBehaviour s = Make<SplinesBezierBehaviour>(x => { x.target = target; x.pointsParent = parent; });
		Near(new Vector3(10, 0, 0), target.position);
		Host.Frame();

		// At B, the forward vector lies halfway between the A→B direction (+x) and the B→C
		// direction (+z), that is (1,0,1) normalised.
		s.Ratio = 0.25f;
		Near(new Vector3(10, 0, 0), target.position, 0.1f);
		Near(new Vector3(1, 0, 1).normalized, target.forward);
		// Ratios wrap around: 1.5 acts as 0.5 and lands on C, and -0.25 acts as 0.75 and lands on
		// D.
		s.Ratio = 1.5f;
		Near(new Vector3(10, 0, 10), target.position, 0.1f);
		s.Ratio = -0.25f;
		Near(new Vector3(0, 0, 10), target.position, 0.1f);
	}

	[Fact]
	public void LinearCurve_moves_the_target_through_its_points_and_completes_at_the_last()
	{
		Transform path = new GameObject("path").transform;
		At("P0", 0, 0, 0, path); At("P1", 1, 0, 0, path); At("P2", 2, 0, 0, path);
		Transform target = new GameObject("target").transform;
		Make<LinearCurve>(x => { x.m_Target = target; x.m_ParentCurve = path; });

		// The curve logs its change message, and the target then settles on the last point facing
		// +x, its direction of travel, with no error logged.
		Assert.True(Host.RunUntil(() => Debug.History.Contains("Log: Change Curve")));
		Assert.True(Host.RunUntil(() => Vector3.Distance(target.position, new Vector3(2, 0, 0)) < 0.001f));
		Near(Vector3.right, target.forward);
		Assert.DoesNotContain(Debug.History, l => l.StartsWith("Error"));
	}

	[Fact]
	public void SetAtDistanceFov_keeps_the_object_where_the_plane_fills_the_cameras_view()
	{
		Transform target = new GameObject("target").transform;
		Camera cam = new GameObject("cam").AddComponent<Camera>();
		// The object starts at z 10 and is pulled in toward the distance at which the view is
		// filled.
		SetAtDistanceFov s = Make<SetAtDistanceFov>(x => { x.target = target; x.cameraFov = cam; x.transform.position = new Vector3(0, 0, 10); });

		Host.RunFor(0.2f);
		// 4.33 ≈ 2.5 / tan(30°), the distance for a 60° field of view; at 90° it becomes 2.5 /
		// tan(45°) = 2.5.
		Near(new Vector3(0, 0, 4.33f), s.transform.position, 0.01f);
		cam.fieldOfView = 90f;
		Host.RunFor(0.5f);
		Near(new Vector3(0, 0, 2.5f), s.transform.position, 0.01f);
	}

	[Fact]
	public void FpsCounter_writes_the_rate_each_second()
	{
		FpsCounter f = Make<FpsCounter>();
		// After 25 frames no text has been written yet; by 35 frames the one-second mark has
		// passed and the rate reads 30.00.
		Host.Run(25);
		Assert.Null(f.guiText.text);
		Host.Run(10);
		Assert.Equal("30.00 FPS", f.guiText.text);
	}

	[Fact]
	public void ParticuleSystemController_starts_after_its_delay_and_stops_itself_with_its_messages()
	{
		Receiver rx = Rx();
		ParticuleSystemController c = Make<ParticuleSystemController>(x =>
		{
			x.autoStart = true; x.delay = 0.5f;
			x.autoStop = true; x.autoStopDelay = 1f;
			x.sendMessagesOnAutoStop = true; x.autoStopMessages = new[] { Msg(rx, "Ping") };
		});
		ParticleSystem ps = c.particleSystem;

		// With a 0.5 s delay, the system is not playing at 0.4 s and is playing by 0.6 s; the auto
		// stop, 1 s after the start, has happened by 1.6 s and sends the auto-stop message once.
		Host.RunFor(0.4f);
		Assert.False(ps.isPlaying);
		Host.RunFor(0.2f);
		Assert.True(ps.isPlaying);
		Host.RunFor(1f);
		Assert.True(ps.isStopped);
		Assert.Equal(new[] { "Ping" }, rx.Got);
	}

	[Fact]
	public void PlayAudios_plays_its_clips_in_turn_then_sends_its_message()
	{
		Receiver rx = Rx();
		AudioClip a = Clip("a", 1f), b = Clip("b", 0.5f);
		PlayAudios p = Make<PlayAudios>(x => { x.autoPlay = true; x.sendMsgWhenDone = true; x.sources = new[] { a, b }; x.message = Msg(rx, "Ping"); });

		// Clip a runs from 0 to 1 s and clip b from 1 to 1.5 s. So at 0.5 s a is playing, at 1.4 s
		// b is playing with no message yet, and by 1.9 s both are done with one Ping sent.
		Host.RunFor(0.5f);
		Assert.Same(a, p.audio.clip);
		Assert.True(p.IsPlaying());
		Host.RunFor(0.9f);
		Assert.Same(b, p.audio.clip);
		Assert.Empty(rx.Got);
		Host.RunFor(0.5f);
		Assert.False(p.IsPlaying());
		Assert.Equal(new[] { "Ping" }, rx.Got);
	}

	[Fact]
	public void MusicManager_crossfades_between_clips_and_fades_out()
	{
		AudioClip a = Clip("a", 10f), b = Clip("b", 10f);
		MusicManager m = Make<MusicManager>(x => { x.clips.Add(a); x.clips.Add(b); x.defaultFadeTime = 1f; });
		AudioSource[] sources = m.GetComponents<AudioSource>();

		m.PlayAudio("a");
		// With a 1 s fade, the new source is at full volume after 1.1 s.
		Host.RunFor(1.1f);
		AudioSource sa = sources.Single(s => s.clip == a);
		Assert.True(sa.isPlaying);
		Near(1f, sa.volume);

		m.PlayAudio("b");
		// Halfway through the crossfade both sources are near 0.5; once it ends, the old source
		// has stopped.
		Host.RunFor(0.5f);
		AudioSource sb = sources.Single(s => s.clip == b);
		Near(0.5f, sa.volume, 0.1f);
		Near(0.5f, sb.volume, 0.1f);
		Host.RunFor(0.6f);
		Assert.False(sa.isPlaying);
		Near(1f, sb.volume);
		// The manager is the one held in the static instance.
		Assert.Same(m, MusicManager.instance);

		// Fading out over 0.5 s stops the remaining source within 0.6 s.
		m.StopMusic(0.5f);
		Host.RunFor(0.6f);
		Assert.False(sb.isPlaying);
	}

	[Fact]
	public void SoundFxManager_plays_a_clip_of_the_group_after_the_delay()
	{
		AudioClip c1 = Clip("c1", 1f), c2 = Clip("c2", 1f);
		SoundFxManager fx = Make<SoundFxManager>(x => x.Groups.Add(new FxGroup { groupName = "hit", clips = { c1, c2 } }));

		// The clip is picked at once from the group, but playback waits out the 0.5 s delay: time
		// is still 0 at 0.4 s and moving by 0.7 s.
		fx.PlayFx("hit", 0.5f);
		AudioSource src = fx.audio;
		Assert.Contains(src.clip, new[] { c1, c2 });
		Host.RunFor(0.4f);
		Assert.Equal(0f, src.time);
		Host.RunFor(0.3f);
		Assert.True(src.isPlaying && src.time > 0f);
	}

	// A camera at z -10 looking along +z at a box on the origin; the screen is 720 x 1280.
	static Receiver ClickScene(out ClickManager manager, out GameObject box)
	{
		// The camera sits at z -10, so the box at the origin lies under the screen centre (360,
		// 640).
		Camera cam = Make<Camera>(c => c.transform.position = new Vector3(0, 0, -10));
		manager = cam.gameObject.AddComponent<ClickManager>();
		// -1 sets every bit, so all layers are clickable until a test narrows the mask.
		manager.mask = -1;
		box = new GameObject("box");
		box.AddComponent<BoxCollider>();
		box.AddComponent<MeshRenderer>();
		Receiver rx = Rx();
		// One listener has two items, and a click should reach both in order: one with no argument
		// and one with "x".
		box.AddComponent<ClickListener>().items = new[]
		{
			new ClickListenerItem { message = "Ping", target = rx.transform },
			new ClickListenerItem { message = "Pong", target = rx.transform, argument = "x" },
		};
		return rx;
	}

	[Fact]
	public void ClickManager_sends_ItemClick_to_the_tapped_object_whose_listener_sends_its_items()
	{
		ClickManager manager;
		GameObject box;
		Receiver rx = ClickScene(out manager, out box);
		// One ended single tap at the centre is enough for a single frame to send both messages.
		Input.SetTouches(Tap(360, 640));
		Host.Frame();
		Assert.Equal(new[] { "Ping", "Pong x" }, rx.Got);
	}

	[Fact]
	public void GuiTextureSendMessage_sends_once_per_press_on_its_texture()
	{
		Receiver rx = Rx();
		Make<GuiTextureSendMessage>(x =>
		{
			x.message = "Ping"; x.messageTarget = rx.transform;
			// Position and scale work as viewport units here, so the texture spans 0.4 to 0.6 on
			// both axes. That puts (10,10) outside, while (360,640) and (400,700), about
			// (0.56,0.55), fall inside.
			x.transform.position = new Vector3(0.5f, 0.5f, 0);
			x.transform.localScale = new Vector3(0.2f, 0.2f, 1);
		});

		Input.SetTouches(Tap(10, 10));
		Host.Frame();
		Assert.Empty(rx.Got);
		// The touch stays down over three frames, yet only one message goes out; the next send
		// needs a frame with no touch first.
		Input.SetTouches(Tap(360, 640));
		Host.Run(3);
		Assert.Single(rx.Got);
		Input.SetTouches();
		Host.Frame();
		Input.SetTouches(Tap(400, 700));
		Host.Frame();
		Assert.Equal(2, rx.Got.Count);
	}

	[Fact]
	public void MecanimTrigger_sets_the_trigger_on_enter_only_while_enabled()
	{
		Animator anim = new GameObject("player").AddComponent<Animator>();
		MecanimTrigger t = Make<MecanimTrigger>(x => { x.myAnimator = anim; x.animatorTriggerVarName = "Jump"; });
		Collider other = new GameObject("other").AddComponent<BoxCollider>();

		// SendMessage reaches disabled components too, so the trigger itself must check that it is
		// enabled.
		t.enabled = false;
		t.SendMessage("OnTriggerEnter", other);
		Assert.False(anim.GetBool("Jump"));
		t.enabled = true;
		t.SendMessage("OnTriggerEnter", other);
		Assert.True(anim.GetBool("Jump"));
	}

	[Fact]
	public void Foot_IK_scripts_set_the_animators_goals_and_weights()
	{
		// IK: local goals with weights; switched off, the weights drop to zero.
		IK ik = Make<IK>(x => { x.ikActive = true; x.leftFootObj = At("l", 1, 0, 0); x.leftFootWeightPosition = 0.5f; });
		Animator a = ik.GetComponent<Animator>();
		Host.Frame();
		// The goal is set from the foot object's position, with the given weight, during the
		// frame's IK pass.
		Assert.Equal(new Vector3(1, 0, 0), a.GetIKPosition(AvatarIKGoal.LeftFoot));
		Assert.Equal(0.5f, a.GetIKPositionWeight(AvatarIKGoal.LeftFoot));
		// Turning IK off drops the weight to 0.
		ik.ikActive = false;
		Host.Frame();
		Assert.Equal(0f, a.GetIKPositionWeight(AvatarIKGoal.LeftFoot));

		// IKScript + IKControl: feet over ground 0.5 apart in height are put on it, the controller raised.
		Transform groundL = At("groundL", -0.3f, -0.5f, 0), groundR = At("groundR", 0.3f, 0, 0);
		groundL.gameObject.AddComponent<BoxCollider>().size = groundR.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.5f, 1, 1);
		IKScript walk = Make<IKScript>(x =>
		{
			x.gameObject.AddComponent<Animator>();
			x.gameObject.AddComponent<CharacterController>().center = Vector3.up;
			IKControl c = x.gameObject.AddComponent<IKControl>();
			c.leftFootObj = At("targetL", 0, 0, 0);
			c.rightFootObj = At("targetR", 0, 0, 0);
			x.leftFeet = At("footL", -0.3f, 0.1f, 0);
			x.rightFeet = At("footR", 0.3f, 0.1f, 0);
			x.enableWalkFix = true;
		});
		Host.Frame();
		Animator wa = walk.GetComponent<Animator>();
		// Each foot goal is placed on the ground top below it, and the controller centre rises
		// from 1 to 1.5 by the 0.5 step.
		Near(new Vector3(-0.3f, 0, 0), wa.GetIKPosition(AvatarIKGoal.LeftFoot));
		Near(new Vector3(0.3f, 0.5f, 0), wa.GetIKPosition(AvatarIKGoal.RightFoot));
		Near(new Vector3(0, 1.5f, 0), walk.GetComponent<CharacterController>().center);
		// Back on flat ground, then with the right foot over a gap: the feet are let go, the controller lowered.
		IKControl ikc = walk.GetComponent<IKControl>();
		// Lowering the right ground to a top of 0 makes the ground level, so foot IK switches off
		// and the centre returns to 1.
		groundR.position = new Vector3(0.3f, -0.5f, 0);
		Host.Frame();
		Assert.False(ikc.leftFootIK || ikc.rightFootIK);
		Near(Vector3.up, walk.GetComponent<CharacterController>().center);
		groundL.position = new Vector3(-0.3f, 0, 0);
		// A foot with no ground under it also turns foot IK off and leaves the centre at 1.
		groundR.position = new Vector3(9, 0, 0);
		Host.Frame();
		Assert.False(ikc.leftFootIK || ikc.rightFootIK);
		Near(Vector3.up, walk.GetComponent<CharacterController>().center);

		// SkateboardIK: world goals from the foot objects, a nested one too, in each IK pass.
		SkateboardIK sk = Make<SkateboardIK>(x => { x.m_b_ActiveIK = true; x.rightFootObj = At("r", 0, 1, 0, At("board", 2, 0, 0)); x.rightFootWeightRotation = 0.25f; });
		Host.Frame();
		Assert.Equal(new Vector3(0, 1, 0), sk.GetComponent<Animator>().GetIKPosition(AvatarIKGoal.RightFoot));
		Assert.Equal(0.25f, sk.GetComponent<Animator>().GetIKRotationWeight(AvatarIKGoal.RightFoot));

		// PlayerRotation: turns by the animator curve; foot weight falls outside "Start" and rises in it; none with foot IK off.
		PlayerRotation pr = Make<PlayerRotation>(x => { x.leftFoot = At("lf", 0, 0, 0); x.rightFoot = At("rf", 0, 0, 0); });
		Animator pa = pr.GetComponent<Animator>();
		// A value of 90 on the PlayerRotation parameter should turn the object to 90° yaw within
		// 0.1 s.
		pa.SetFloat("PlayerRotation", 90f);
		pa.Play("Ride");
		Host.RunFor(0.1f);
		Near(90f, pr.transform.localEulerAngles.y);
		// In Ride, the foot position weight has fallen to about 0.5; in Start, the rotation weight
		// rises to 1.
		Near(0.5f, pa.GetIKPositionWeight(AvatarIKGoal.LeftFoot));
		pa.Play("Start");
		Host.RunFor(0.1f);
		Near(1f, pa.GetIKRotationWeight(AvatarIKGoal.RightFoot));
		// With useFootIk false, no weight is set even though feet are assigned.
		PlayerRotation off = Make<PlayerRotation>(x => { x.useFootIk = false; x.leftFoot = x.rightFoot = At("f", 0, 0, 0); });
		Host.Frame();
		Assert.Equal(0f, off.GetComponent<Animator>().GetIKPositionWeight(AvatarIKGoal.LeftFoot));
	}

	[Fact]
	public void PlayerAttittude_gives_the_animator_the_targets_speed_and_turn()
	{
		Transform target = new GameObject("skater").transform;
		Animator anim = new GameObject("anim").AddComponent<Animator>();
		// Filtering and damping are off, so the animator values follow the raw per-frame
		// measurements.
		Make<PlayerAttittude>(x => { x.target = target; x.myAnimator = anim; x.useLowFilter = false; x.animatorSpeedDampTime = 0f; x.animatorAngularDampTime = 0f; });
		Host.Frame();
		for (int i = 0; i < 5; i++)
		{
			// The target moves 0.5 units per frame along x for five frames, after one settling
			// frame.
			target.position += new Vector3(0.5f, 0, 0);
			Host.Frame();
		}
		Near(0.125f, anim.GetFloat("SpeedHigh"), 0.01f);
		Near(0.5f, anim.GetFloat("Direction"), 0.01f);
	}

	[Fact]
	public void PlayerAttittude_measures_a_turn_about_the_up_axis()
	{
		Transform target = new GameObject("skater").transform;
		Animator anim = new GameObject("anim").AddComponent<Animator>();
		PlayerAttittude pa = Make<PlayerAttittude>(x => { x.target = target; x.myAnimator = anim; x.useLowFilter = false; x.animatorAngularDampTime = 0f; });
		Host.Frame();
		for (int i = 0; i < 5; i++)
		{
			// 0.5° of yaw per frame at 30 frames per second gives the 15°/s angular speed checked
			// every frame, while each step moves 0.5 along the new forward.
			target.Rotate(new Vector3(0f, 0.5f, 0f));
			target.position += target.forward * 0.5f;
			Host.Frame();
			Near(15f, pa.angularSpeed, 0.1f);
		}
		Near(0.75f, anim.GetFloat("Direction"), 0.01f);
	}

	[Fact]
	public void InertialMouvementUnit_follows_the_gyro_or_else_the_orientation_sensor()
	{
		InertialMouvementUnit imu = Make<InertialMouvementUnit>();
		Host.Frame();
		Assert.True(Input.gyro.enabled && Input.compass.enabled);
		// With the default gyro reading, the object ends up facing straight down.
		Near(Vector3.down, imu.transform.forward);

		// Without gyroscope support, the orientation sensor drives the rotation. Freshly added, it
		// leaves the identity rotation facing +z; after SetOrientation(zero), the object faces
		// down.
		SystemInfo.supportsGyroscope = false;
		imu.androidImu = new GameObject("sensor").AddComponent<AndroidOrientationSensor>();
		imu.transform.rotation = Quaternion.identity;
		Host.Frame();
		Near(Vector3.forward, imu.transform.forward);
		imu.androidImu.SetOrientation(Vector3.zero);
		Host.Frame();
		Near(Vector3.down, imu.transform.forward);
	}

	// ---- Rules, branches and error paths --------------------------------------------------------

	[Fact]
	public void ColorPingPong_leaves_an_entry_whose_property_the_material_lacks()
	{
		MeshRenderer r = new GameObject("r").AddComponent<MeshRenderer>();
		r.material = Mat(Color.red);
		// The material has no _Emission, so this entry must be skipped: its color1 keeps green
		// rather than being taken from the material, and the material stays red.
		ColorInterpolation missing = new ColorInterpolation { colorName = "_Emission", color1 = Color.green, color2 = Color.blue };
		Make<ColorPingPong>(c => { c.targetRenderer = r; c.shaderColors = new[] { missing }; });
		Host.RunFor(0.5f);
		Assert.Equal(Color.green, missing.color1);
		Assert.Equal(Color.red, r.material.color);
	}

	[Fact]
	public void PlayerEffect_once_finished_switches_itself_off_when_reenabled_until_played_again()
	{
		GameObject go = new GameObject("fx");
		go.AddComponent<Light>();
		PlayerEffectLight fx = go.AddComponent<PlayerEffectLight>();
		// Left alone, the effect has finished and switched itself off by 1.2 s.
		Host.RunFor(1.2f);
		Assert.False(fx.enabled);
		// Re-enabling alone does not stick; only a new play call turns the component back on.
		fx.enabled = true;
		Assert.False(fx.enabled);
		fx.PlayEffectReverse();
		Assert.True(fx.enabled);
		Host.RunFor(0.5f);
		fx.enabled = false;
		// A forward play re-enables the component even if it was disabled partway through a run.
		fx.PlayEffectForward(3f);
		Assert.True(fx.enabled);
	}

	[Fact]
	public void ClickManager_ignores_other_touches_hidden_objects_and_layers_outside_its_mask()
	{
		ClickManager manager;
		GameObject box;
		Receiver rx = ClickScene(out manager, out box);
		// Each of these is rejected: a double tap, a touch still beginning, and two touches at
		// once.
		foreach (Touch[] touches in new[] { new[] { Tap(360, 640, 2) }, new[] { Tap(360, 640, 1, TouchPhase.Began) }, new[] { Tap(360, 640), Tap(1, 1) } })
		{
			Input.SetTouches(touches);
			Host.Frame();
		}
		Input.SetTouches(Tap(360, 640));
		// A hidden renderer blocks the click, and so does a layer the mask leaves out; ~(1 << 8)
		// clears only bit 8.
		box.renderer.enabled = false;
		Host.Frame();
		box.renderer.enabled = true;
		manager.mask = ~(1 << 8);
		box.layer = 8;
		Host.Frame();
		Assert.Empty(rx.Got);
	}

	[Fact]
	public void LinearCurve_pauses_on_P_and_resumes_on_R()
	{
		Transform path = new GameObject("path").transform;
		At("P0", 0, 0, 0, path); At("P1", 0, 0, 5, path);
		Transform target = new GameObject("target").transform;
		Make<LinearCurve>(x => { x.m_Target = target; x.m_ParentCurve = path; });
		// After 1 s in motion, P freezes the target; with R, another second adds 0.25 on z.
		Host.RunFor(1f);
		Input.SetKey(KeyCode.P, true);
		Host.Frame();
		Vector3 held = target.position;
		Host.RunFor(1f);
		Assert.Equal(held, target.position);
		Input.SetKey(KeyCode.R, true);
		Host.RunFor(1f);
		Near(held.z + 0.25f, target.position.z, 0.02f);
	}

	[Fact]
	public void ParticuleSystemController_stopped_during_its_delay_stays_stopped_and_sends_the_stop_messages()
	{
		Receiver rx = Rx();
		ParticuleSystemController c = Make<ParticuleSystemController>(x =>
		{
			x.autoStart = true; x.delay = 0.5f; x.autoStop = true;
			x.sendMessagesOnStop = true; x.messages = new[] { Msg(rx, "Ping") };
			x.sendMessagesOnAutoStop = true; x.autoStopMessages = new[] { Msg(rx, "Pong") };
		});
		// Stopping at 0.2 s falls inside the 0.5 s delay, so the start never happens and only the
		// manual stop messages go out, not the auto-stop ones.
		Host.RunFor(0.2f);
		c.StopEmission();
		Host.RunFor(1f);
		Assert.True(c.particleSystem.isStopped);
		Assert.Equal(new[] { "Ping" }, rx.Got);
	}

	[Fact]
	public void PlayAudios_times_a_custom_clip_and_stops_only_what_plays()
	{
		Receiver rx = Rx();
		PlayAudios p = Make<PlayAudios>(x => { x.sendMsgWhenDone = true; x.message = Msg(rx, "Ping"); });
		// Nothing is playing yet, so Stop reports false; with no sources, id 0 is unknown and gets
		// logged.
		Assert.False(p.Stop(true));
		p.PlayAudioById(0);
		Assert.Contains("Log: Audio Id does not exist", Debug.History);

		// A custom 0.5 s clip still triggers the done message, which has not arrived at 0.4 s but
		// has by 0.6 s.
		p.PlayCustomAudio(Clip("c", 0.5f));
		Host.RunFor(0.4f);
		Assert.Empty(rx.Got);
		Host.RunFor(0.2f);
		Assert.Single(rx.Got);

		p.PlayCustomAudio(Clip("d", 2f));
		Host.Frame();
		// Stop(true) while playing returns true, sends the message and clears the clip.
		// Stop(false) below sends nothing, and the two-clip run does not resume.
		Assert.True(p.Stop(true));
		Assert.Equal(2, rx.Got.Count);
		Assert.Null(p.audio.clip);
		p.sources = new[] { Clip("e", 1f), Clip("f", 1f) };
		p.PlayAllVideo();
		Host.Frame();
		p.Stop(false);
		Host.RunFor(2.5f);
		Assert.False(p.IsPlaying());
		Assert.Equal(2, rx.Got.Count);
	}

	[Fact]
	public void Audio_managers_never_repeat_a_clip_and_refuse_unknown_names()
	{
		AudioClip c1 = Clip("c1", 1f), c2 = Clip("c2", 1f), c3 = Clip("c3", 1f);
		SoundFxManager fx = Make<SoundFxManager>(x => x.Groups.Add(new FxGroup { groupName = "hit", clips = { c1, c2, c3 } }));
		AudioClip last = null;
		// Across three clips and 20 plays, no play picks the clip of the play before it; the first
		// play compares against null.
		for (int i = 0; i < 20; i++)
		{
			fx.PlayFx("hit");
			Assert.NotSame(last, fx.audio.clip);
			last = fx.audio.clip;
		}
		// Unknown names log errors in both managers instead of playing anything.
		fx.PlayFx("miss");
		Assert.Contains("Error: Cannot find Group Fx by name miss", Debug.History);

		MusicManager m = Make<MusicManager>();
		m.PlayAudio("none");
		Assert.Contains("Error: Cannot find clip by name none", Debug.History);
	}

	[Fact]
	public void CurveLerp_without_target_switches_off_and_refuses_unknown_points()
	{
		// Created with no target, the component disables itself on the first frame and logs why;
		// asking for an unknown point also logs an error.
		CurveLerpBehaviour c = Make<CurveLerpBehaviour>();
		Host.Frame();
		Assert.False(c.enabled);
		Assert.Contains("Error: CurveLerpBehaviour => Target transform not set", Debug.History);
		c.LerpToPoint("nowhere");
		Assert.Contains(Debug.History, l => l.StartsWith("Error: CurveLerpBehaviour => Point to lerp not found"));
	}
}

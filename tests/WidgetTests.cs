using System;
using System.IO;
using System.Linq;
using System.Reflection;
using CaldeLin;
using Galtelor.Unity3d.InfiniteScroll;
using Galtelor.Unity3d.ObservableCollection;
using Game;
using Game.Audio;
using Game.Common.UI;
using GameSystem.Audio;
using GameSystem.Pattern;
using GameSystem.Text;
using GameSystem.UI;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Pointer = UnityStandIn.Pointer;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The widgets and utilities that no page of the build hosts yet: each test does the host's part on the Unity
	/// stand-in, in this process (so the tests of this class, and of the others in its collection, run one after another).
	/// </summary>
	[Collection(InThisProcess)]
	public class WidgetTests
	{
		/// <summary>The tests that run the Unity stand-in in the test's own process: one at a time.</summary>
		public const string InThisProcess = "In the test's process";

		/// <summary>
		/// xUnit makes a new instance for each test, so each test gets its own storage folder for
		/// the files it writes.
		/// </summary>
		readonly string m_Storage = Path.Combine(Path.GetTempPath(), "gametest-widgets-" + Guid.NewGuid().ToString("N"));

		public WidgetTests()
		{
			// Starts the engine before each test, with the build's resources and this instance's
			// storage folder.
			Engine.Start(Path.Combine(PlayerRun.Root, "src", "Resources"), m_Storage);
		}

		/// <summary>What the authored scene would set on a component: a serialized field.</summary>
		static void Set(object target, string field, object value)
		{
			// Finds the field on the object's runtime type, public or not. A misspelt name makes
			// GetField return null, so SetValue throws a NullReferenceException.
			target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
		}

		/// <summary>A cell of the carousel: shows the name it is bound to.</summary>
		class NameCell : InfiniteScrollItem<string>
		{
			/// <summary>
			/// Copies the bound string into the cell's Text, which is what Cells reads back.
			/// </summary>
			public void SetBindingName() { GetComponent<Text>().text = DataContext; }
		}

		static string[] Cells(InfiniteScroll scroll)
		{
			// Sorts cells by local x, so the array reads left to right as the row is laid out.
			return scroll.Content.GetComponentsInChildren<NameCell>().OrderBy(c => c.transform.localPosition.x).Select(c => c.GetComponent<Text>().text).ToArray();
		}

		[Fact]
		public void InfiniteScrollLoopsOverItsCollectionAndRebindsWhenItChanges()
		{
			var go = new GameObject("Carousel");
			// The object stays inactive until Content and ItemPrefab are set, so the scroll is
			// enabled only once it has both.
			go.SetActive(false);
			((RectTransform)go.AddComponent<RectTransform>()).sizeDelta = new Vector2(480f, 160f);
			go.AddComponent<ScrollRect>();
			var scroll = go.AddComponent<InfiniteScroll>();
			scroll.Content = (RectTransform)new GameObject("Content").AddComponent<RectTransform>();
			scroll.Content.SetParent(go.transform, false);
			scroll.ItemPrefab = new GameObject("Cell", typeof(Text), typeof(NameCell));
			go.SetActive(true);
			var names = new ObservableCollection<string> { "ピコ", "ポコ", "パコ" };

			// Three names fill four cells, so the row wraps. Shown reads パコ, ピコ, ポコ, パコ: the last
			// item sits left of the first, and again after the third.
			scroll.DataSource = names;
			var shown = Cells(scroll);
			names.Add("ペコ");
			// One frame is given before the cells are read, so the change to the collection has a
			// frame to reach them.
			Engine.Tick();
			var added = Cells(scroll);
			names.Remove("ピコ");
			Engine.Tick();
			var removed = Cells(scroll);
			scroll.Next();
			// Next selects the item right of the second cell (パコ), and 60 frames let the move
			// finish. Afterwards パコ is again in the second cell from the left.
			Engine.Tick(60);

			Assert.Equal(new[] { "パコ", "ピコ", "ポコ", "パコ" }, shown);
			Assert.Equal(new[] { "ペコ", "ピコ", "ポコ", "パコ" }, added);
			Assert.Equal(new[] { "ペコ", "ポコ", "パコ", "ペコ" }, removed);
			Assert.Equal("パコ", scroll.SelectedItem);
			Assert.Equal(new[] { "ポコ", "パコ", "ペコ", "ポコ" }, Cells(scroll));
		}

		[Fact]
		public void FadeControlFadesItsSpriteToTheColourOverTheTimeGiven()
		{
			var fade = GlobalWorks.GetFadeControl();
			var sprite = fade.SearchFadeData("system").mSprRen;

			// The assertions below show the fade to black is half done after 15 frames and
			// complete by 31.
			fade.FadeRequest(Color.black, 1f);
			Engine.Tick(15);
			var half = sprite.color;
			Engine.Tick(16);

			var faded = sprite.color;
			// With a time of zero, the colour is asserted at once, without another frame.
			fade.FadeRequest(Color.clear, 0f);

			// Compared to one decimal place, so a half-way alpha near 0.5 passes.
			Assert.Equal(0.5f, half.a, 1);
			Assert.Equal(Color.black, faded);
			Assert.Equal(Color.clear, sprite.color);
			Assert.False(fade.isFadeActive());
			// A fade name with no fade data makes FadeRequest return false.
			Assert.False(fade.FadeRequest(Color.white, 1f, "none"));
		}

		/// <summary>What NewSerializeman keeps: any object of a public type with public members.</summary>
		public class Note
		{
			public string name;
			public int level;
		}

		[Fact]
		public void NewSerializemanSavesAnObjectToAnXmlFileAndReadsItBack()
		{
			var file = Path.Combine(m_Storage, "note.xml");
			// Typed as object because XMLLoad takes the target by ref object.
			object read = new Note();
			object missing = new Note();

			Assert.True(NewSerializeman.XMLSave(file, new Note { name = "ピコ", level = 5 }));
			Assert.True(NewSerializeman.XMLLoad(file, ref read));
			// A failed load returns false, and the assertion on missing shows the target's fields
			// are left unset.
			Assert.False(NewSerializeman.XMLLoad(Path.Combine(m_Storage, "none.xml"), ref missing));
			// Saving null returns false rather than writing the file.
			Assert.False(NewSerializeman.XMLSave(file, null));

			Assert.Equal("ピコ", ((Note)read).name);
			Assert.Equal(5, ((Note)read).level);
			Assert.Null(((Note)missing).name);
		}

		[Fact]
		public void DalleRixSplinesRunFromTheirFirstPointToTheirLast()
		{
			// Two points with zero tangents. The Bezier value at t=0 is the first point and at t=1
			// the last.
			var bezier = new[] { new tSplineData(new Vector3(0, 0, 0), new Vector3(0, 0, 0)), new tSplineData(new Vector3(10, 0, 0), new Vector3(0, 0, 0)) }.ToList();
			var hermite = new[] { 0f, 10f, 20f, 30f }.Select(x => new tSplineData(new Vector3(x, x, 0), Vector3.zero)).ToList();

			Assert.Equal(new Vector3(0, 0, 0), DalleRix.CalcBezier(bezier, 0f));
			Assert.Equal(new Vector3(10, 0, 0), DalleRix.CalcBezier(bezier, 1f));
			// With four points at 0, 10, 20 and 30, the Hermite curve at 0, 0.5 and 1 gives
			// (10,10), (15,15) and (20,20). It runs from the second point to the third.
			Assert.Equal(new Vector3(10, 10, 0), DalleRix.CalcHermitian(hermite, 0f, 0f));
			Assert.Equal(new Vector3(15, 15, 0), DalleRix.CalcHermitian(hermite, 0.5f, 0f));
			Assert.Equal(new Vector3(20, 20, 0), DalleRix.CalcHermitian(hermite, 1f, 0f));
			// RoundLimit with a factor of 100 keeps two decimals: 1.234 gives 1.23.
			Assert.Equal(1.23f, DalleRix.RoundLimit(1.234f, 100));
		}

		LockError ShowLockError()
		{
			// A TextManager is put in the scene before the LockError is enabled.
			new GameObject("Texts", typeof(TextManager));
			var go = new GameObject("LockError");
			// Kept inactive until m_Title and m_Body are set. The following frame lets the
			// component fill them.
			go.SetActive(false);
			var error = go.AddComponent<LockError>();
			Set(error, "m_Title", new GameObject("Title").AddComponent<Text>());
			Set(error, "m_Body", new GameObject("Body").AddComponent<Text>());
			go.SetActive(true);
			Engine.Tick();
			return error;
		}

		static string Shown(LockError error, string field)
		{
			// Reads the private Text fields back to compare what the component wrote.
			return ((Text)typeof(LockError).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(error)).text;
		}

		[Fact]
		public void LockErrorShowsTheSavedErrorAndItsNumberWhenItIsNotAMaintenance()
		{
			// -101 shows the saved title with a fixed message body.
			PlayerPrefs.SetInt("WebError", -101);
			PlayerPrefs.SetString("WebErrorTitle", "ただいまメンテナンス中");
			var maintenance = ShowLockError();
			// WebErrorTitle is still set, yet for 404 the title is a fixed text ending in the
			// number, not the saved title.
			PlayerPrefs.SetInt("WebError", 404);
			var other = ShowLockError();

			Assert.Equal("ただいまメンテナンス中", Shown(maintenance, "m_Title"));
			Assert.Equal("通信に失敗しました。\n電波のよい場所で再度お試しください。", Shown(maintenance, "m_Body"));
			Assert.Equal("呼ばれたエラー番号404", Shown(other, "m_Title"));
		}

		/// <summary>Boots the game from the player's start to the title, on a save whose volumes are 50 (music) and 80 (sounds).</summary>
		Player.Phone BootWithVolumes()
		{
			// Copies the player's save with the volumes changed from 100 to 50 and 80. The Replace
			// texts must match the save exactly, or the volumes stay at 100.
			File.WriteAllText(Path.Combine(m_Storage, "SaveData"), File.ReadAllText(Path.Combine(PlayerRun.Root, "player", "phone", "SaveData"))
				.Replace("\"bgm_volume\":100", "\"bgm_volume\":50").Replace("\"se_volume\":100", "\"se_volume\":80"));
			// Uses the stub server's data and discards the phone's output.
			var phone = new Player.Phone(PlayerRun.Root, m_Storage, Path.Combine(PlayerRun.Root, "stubs", "GameServer", "data"), TextWriter.Null);
			phone.Run("wait 60");
			phone.Run("tap Agree");
			phone.Run("wait 150");
			return phone;
		}

		static AudioSource Source(string name)
		{
			// Single throws if no source, or more than one, has that name.
			return UnityEngine.Object.FindObjectsOfType<AudioSource>().Single(s => s.name == name);
		}

		[Fact]
		public void AudioManagerFadesFromOneMusicToTheNextAtTheSavedVolumeAndPlaysItsSounds()
		{
			using (var phone = BootWithVolumes())
			{
				var bgm = Source("bgmSource");
				var se = Source("seSource");
				phone.Run("tap Title/Support");
				phone.Run("wait 30");
				var option = bgm.clip.name;
				var optionVolume = bgm.volume;
				// After 8 frames the old clip bgm_010 is still playing below its volume of 0.5, so
				// the music fades out before the switch. 30 frames later bgm_003 plays, looping,
				// at 0.5.
				Game.Audios.PlayBgm(Game.Audios.Bgm.Mypage);
				Engine.Tick(8);
				var fading = bgm.volume;
				var fadingClip = bgm.clip.name;
				Engine.Tick(30);
				// An unknown sound name leaves the sound source silent.
				Game.Audios.PlaySe("se_999");
				Engine.Tick();
				var unknown = se.isPlaying;
				Game.Audios.PlaySe(Game.Audios.Se.OK);
				Engine.Tick();

				Assert.Equal("bgm_010", option);
				// The saved music volume of 50 becomes 0.5. The sound volume of 80 becomes 0.8, as
				// asserted on se.
				Assert.Equal(0.5f, optionVolume);
				Assert.Equal("bgm_010", fadingClip);
				Assert.InRange(fading, 0.1f, 0.4f);
				Assert.Equal("bgm_003", bgm.clip.name);
				Assert.Equal(0.5f, bgm.volume);
				Assert.True(bgm.isPlaying && bgm.loop);
				Assert.False(unknown);
				Assert.True(se.isPlaying);
				Assert.Equal(0.8f, se.volume);
			}
		}

		[Fact]
		public void ToggleAndSkeletonEventPlayersPlayTheirSounds()
		{
			using (BootWithVolumes())
			{
				var se = Source("seSource");
				var single = new GameObject("Single", typeof(Toggle), typeof(ToggleAudioPlayer));
				var group = new GameObject("Group", typeof(ToggleGroup));
				group.GetComponent<ToggleGroup>().allowSwitchOff = true;
				var grouped = new GameObject("Grouped");
				grouped.transform.SetParent(group.transform, false);
				grouped.AddComponent<ToggleAudioPlayer>().GetComponent<Toggle>().group = group.GetComponent<ToggleGroup>();
				var skeleton = ScriptableObject.CreateInstance<SkeletonDataAsset>();
				// Gives the skeleton one animation, walk, with an event named se_011 at 0.5
				// seconds.
				JsonUtility.FromJsonOverwrite("{\"m_Animations\":[{\"name\":\"walk\",\"events\":[{\"time\":0.5,\"name\":\"se_011\"}]}]}", skeleton);
				var pet = new GameObject("Pet");
				pet.SetActive(false);
				pet.AddComponent<SkeletonAnimation>().skeletonDataAsset = skeleton;
				Set(pet.AddComponent<SkeletonAudioEventPlayer>(), "skeletonAnimation", pet.GetComponent<SkeletonAnimation>());
				pet.SetActive(true);
				// Waits 31 frames, does the touch, runs one frame, then reports whether the sound
				// source is playing.
				Func<Action, bool> sounds = touch =>
				{
					Engine.Tick(31);
					touch();
					Engine.Tick();
					return se.isPlaying;
				};

				Assert.True(sounds(() => Pointer.Tap(single)));
				// The single toggle plays on both taps, switching on and switching off.
				Assert.True(sounds(() => Pointer.Tap(single)));
				Assert.True(sounds(() => Pointer.Tap(grouped)));
				// In a group that allows switch-off, the first tap plays but the second, which
				// switches the toggle off, does not.
				Assert.False(sounds(() => Pointer.Tap(grouped)));
				// Starting the animation plays nothing at once. 15 frames later the event at 0.5
				// seconds has played its sound.
				Assert.False(sounds(() => pet.GetComponent<SkeletonAnimation>().AnimationState.SetAnimation(0, "walk", false)));
				Engine.Tick(15);
				Assert.True(se.isPlaying);
			}
		}

		[Fact]
		public void InputHelpersTakeTheTextAndTellATapFromALongPress()
		{
			// An AudioManager is put in the scene before the popup and the item are enabled.
			new GameObject("Audio", typeof(AudioManager));
			var popup = new GameObject("Popup");
			popup.SetActive(false);
			var control = popup.AddComponent<inputControl>();
			var panel = new GameObject("Panel");
			panel.SetActive(false);
			var field = new GameObject("Name", typeof(InputField), typeof(ValidateInputText)).GetComponent<InputField>();
			Set(control, "m_InputGameObject", panel);
			Set(control, "m_MessageText", new GameObject("Message").AddComponent<Text>());
			Set(control, "m_InputField", field);
			Set(control, "m_Decide", new GameObject("Decide").AddComponent<Text>());
			Set(control, "m_Cancel", new GameObject("Cancel").AddComponent<Text>());
			// The popup is enabled only after its five fields are set.
			popup.SetActive(true);
			var item = new GameObject("Item").AddComponent<LongTapItem>();
			string decided = null;
			var cancelled = false;
			var taps = "";
			item.onClickAction.AddListener(() => taps += "tap ");
			item.onLongClickAction.AddListener(() => taps += "long ");
			Engine.Tick();

			control.Active("名前を入力してください", "決定", name => decided = name, "キャンセル", () => cancelled = true);
			var shown = panel.activeSelf;
			// Besides the name and a final digit, the typed text holds a combining accent, an
			// emoji and a private-use character. The decided name ピコ2 shows that these three are
			// dropped.
			Pointer.Type(field, "ピコ\u0301😀\uE0002");
			control.InputDecide();
			// The second request is cancelled, so decided keeps ピコ2 and never becomes again. The
			// panel ends hidden.
			control.Active("名前を入力してください", "決定", name => decided = "again", "キャンセル", () => cancelled = true);
			control.InputCancel();
			Pointer.Tap(item.gameObject);
			// Holding the press for 20 frames before release counts as a long press only. taps
			// gets long and no second tap.
			Pointer.Press(item.gameObject);
			Engine.Tick(20);
			Pointer.Release(item.gameObject);

			Assert.True(shown);
			Assert.Equal("ピコ2", decided);
			Assert.True(cancelled);
			Assert.False(panel.activeSelf);
			Assert.Equal("tap long ", taps);
		}
	}
}

/*
 * Runs the game's enemy, log, status, character, stage, achievement and story screens in full, one
 * scene per test. Each test starts the game with StartGame, builds the objects it needs by sending
 * host commands through Run, advances time with "run" commands, and then checks fields on
 * DataManager and the texts or positions of the built objects. The shared command strings set up
 * the enemy manager and the achievement screen. Rate and Text read the enemy table and the
 * on-screen texts that the assertions compare against.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Enemies, the enemy log, the status screen, achievements and the story.
/// </summary>
public class EnemyTests : GameTest
{
	/// <summary>
	/// Object path under which the enemy manager lives; each spawned enemy appears as a child named
	/// by its table key.
	/// </summary>
	const string EM = "ProdScene/EnemyManager";
	/// <summary>
	/// Builds an EnemyManager with an inactive template assigned to EnemyManager.template and a
	/// spawn interval of 0. The tests rely on an enemy being present after the first "run 0.5".
	/// </summary>
	const string Enemies =
		"new " + EM + " EnemyManager\n" +
		"new " + EM + "/Template EnemyTemplate CommonSetting SpriteRenderer SpriteSetting\n" +
		"set " + EM + "/Template active false\n" +
		"set " + EM + " EnemyManager.template @" + EM + "/Template\n" +
		"set " + EM + " EnemyManager.interval 0\n";
	/// <summary>
	/// Builds the icon and button templates, the login resources and a StatusScene/Achievement
	/// object wired to both templates. The achievement and story tests need these before their
	/// first run.
	/// </summary>
	const string Achievements =
		"new Resources/Ach/Icon CommonSetting SpriteSetting SpriteRenderer\n" +
		"new Resources/Ach/Button CommonSetting AchievementButton SpriteRenderer\n" +
		"new Resources/WebAPI/LoginBorder CommonSetting\n" +
		"new Resources/WebAPI/LoginButton/LoginButton\n" +
		"new StatusScene/Achievement Achievement CommonSetting\n" +
		"set StatusScene/Achievement Achievement.icon @Resources/Ach/Icon\n" +
		"set StatusScene/Achievement Achievement.button @Resources/Ach/Button\n";

	// tableEnemy column 7 "a b": the share (a of energy, b of production) of a whole fight, in %.
	static double Rate(DataManager dm, string key, int n)
	{
		// Splits column 7 on a space, takes item n and divides it by 100. For a column of "20 30",
		// n 0 gives 0.2 and n 1 gives 0.3.
		return double.Parse(dm.TableEnemyAt(key)[7].Split(' ')[n]) / 100;
	}

	static string Text(string path)
	{
		// Reads the TextMesh text of the object at path, which most assertions here compare
		// against.
		return Engine.Find(path).GetComponent<TextMesh>().text;
	}

	[Fact]
	public void EnemyAppearsMovesAttacksAndLeavesWhenTapped()
	{
		DataManager dm = StartGame();
		dm.Prod = 1000;
		Run(Enemies + "run 0.5");
		EnemyManager em = SMonoBehaviour<EnemyManager>.Instance;
		string key = em.key;
		GameObject enemy = Engine.Find(EM + "/" + key);
		Assert.True(dm.tableEnemy.ContainsKey(key));
		// With Prod at 1000 and a production rate of 0.5, each hit would take 1000 * 0.5 / 5 =
		// 100.
		double share = 1000 * Rate(dm, key, 1) / 5;	// "Enemy" row: 5 attacks every 3 s
		Vector3 at = enemy.transform.position;
		Run("run 10");
		Assert.NotEqual(at, enemy.transform.position);
		// The test expects exactly three hits in the ten seconds. Each hit moves share out of Prod
		// and into enemyDestroy.
		Assert.Equal(1000 - 3 * share, dm.Prod, 6);
		Assert.Equal(3 * share, dm.enemyDestroy, 6);
		// The extra frame after OnTouch lets the destroyed enemy go away before the checks.
		Run("send " + EM + "/" + key + " OnTouch\nrun 0.1");
		// Compared with == rather than Assert.Null, because Unity's overloaded equality reports a
		// destroyed object as null while the C# reference is still set.
		Assert.True(enemy == null);
		// Index 0 of each log list holds the newest fight: the enemy key, its status text and the
		// damage done.
		Assert.Equal(new object[] { key, "撃退した", 3 * share }, new object[] { dm.enemyNameLog[0], dm.enemyStatusLog[0], dm.enemyDestroyLog[0] });
		Assert.Equal(1, dm.enemyEncount);
		Assert.Equal(1, dm.enemyBreakOnApp);
		Assert.True(em.isFirstBreak);
		// Tutorial step 12 is marked explained by the first defeat.
		Assert.True(SMonoBehaviour<ExplainManager>.Instance.isExplained[12]);
	}

	[Fact]
	public void LifeEndsOnlyAfterFirstDefeatAndLogKeepsNewestFirst()
	{
		DataManager dm = StartGame();
		Run(Enemies + "run 0.5");
		EnemyManager em = SMonoBehaviour<EnemyManager>.Instance;
		string first = em.key;
		Run("run 31");
		Assert.Equal(0, dm.enemyEncount);	// stays past its life before any defeat
		// Half a second after the tap is enough for the next enemy to appear, and its key is read
		// next.
		Run("send " + EM + "/" + first + " OnTouch\nrun 0.5");
		string second = em.key;
		Run("run 31");
		// The log lists keep the newest entry first, so the second enemy comes before the first.
		Assert.Equal(new[] { second, first }, dm.enemyNameLog.Take(2));
		Assert.Equal(new[] { "荒らされた", "撃退した" }, dm.enemyStatusLog.Take(2));
		Assert.Equal(2, dm.enemyEncount);
		// Only the tapped enemy counts as a defeat; the one that ran out its life adds an
		// encounter but no break.
		Assert.Equal(1, dm.enemyBreakOnApp);
	}

	[Fact]
	public void EnergyZeroInTwoParameterModeRestartsOnce()
	{
		// A global flag, reset in finally so that later tests, which run one at a time, start
		// without it.
		Global.isTwoParamater = true;
		try {
			DataManager dm = StartGame();
			dm.Prod = 500;
			// The camera and the left board are built because the restart changes the camera limit
			// and the status text checked at the end.
			Run("new MainCamera Camera\nset MainCamera tag MainCamera\nnew StatusScene/Left StatusLeftBoard TextMesh\n" + Enemies + "run 0.5");
			// This is the energy one hit takes. With an energy share of 0.2 it would be 100 * 0.2
			// / 5 = 4.
			float hit = (float)(100 * Rate(dm, SMonoBehaviour<EnemyManager>.Instance.key, 0) / 5);
			int tensei = dm.tensei;	// the first life counts 1
			dm.energy = hit / 2;	// the first attack takes the rest
			Run("run 3");
			// Energy reaching zero wipes Prod, adds one to tensei and refills energy to 100.
			Assert.Equal(0, dm.Prod);
			Assert.Equal(tensei + 1, dm.tensei);
			Assert.Equal(100f, dm.energy);
			Assert.Equal(hit, dm.enemyDamage);
			// The next attack only takes another hit from the refilled energy and does not restart
			// again.
			Run("run 3");
			Assert.Equal(tensei + 1, dm.tensei);
			Assert.Equal(100f - hit, dm.energy, 3);
			// With tableProdNum 3 the camera's lower limit would be -100 * 3 + 160 = -140.
			Assert.Equal(-100 * dm.tableProdNum + 160f, SMonoBehaviour<MainCameraSetting>.Instance.limitBottom);
			Assert.StartsWith(tensei + 1 + "回目の転生\n累計生産量", Text("StatusScene/Left"));
		} finally {
			Global.isTwoParamater = false;
		}
	}

	[Fact]
	public void EnemyLogShowsLastFourFightsInUnits()
	{
		DataManager dm = StartGame();
		string s = string.Empty;
		// Builds four log rows, Log0 to Log3, each with an icon and a text, and gives each
		// EnemyLogButton its index.
		for (int i = 0; i < 4; i++) {
			string log = "StatusScene/EnemyLog/Log" + i;
			s += "new " + log + " EnemyLogButton SpriteRenderer\nnew " + log + "/Icon SpriteRenderer\nnew " + log + "/LogMes TextMesh\nset " + log + " EnemyLogButton.num " + i + "\n";
		}
		Run(s + "run 0.1");
		// Five entries are pushed, and newest-first order puts them as 123456, 5, 123456789, 0.
		// The oldest, 1e20, falls off the four rows.
		foreach (double d in new[] { 1e20, 0, 123456789, 5, 123456 })
			dm.PushEnemyLog("Enemy0", "撃退した", 0, d);
		Run("run 0.1");
		// Amounts are shown in 万 and 億 units with no decimals, so 123456 becomes 12万 and 123456789
		// becomes 1億. Zero gets its own text instead of a number.
		Assert.Equal(new[] { "12万へーまん破壊された", "5へーまん破壊された", "1億へーまん破壊された", "被害なし" },
			Enumerable.Range(0, 4).Select(i => Text("StatusScene/EnemyLog/Log" + i + "/LogMes")));
		// Log3 holds the entry with 0 damage. Tapping it opens the popup for Enemy0 with its share
		// text.
		Run("send StatusScene/EnemyLog/Log3 OnTouch");
		Assert.Equal("カラス", Text("PopupInit/Popup/Title"));
		Assert.Contains("10%", Text("PopupInit/Popup/Text"));
	}

	[Fact]
	public void StatusBoardsShowTheCounters()
	{
		DataManager dm = StartGame();
		dm.sumprod = 12.5;
		dm.touch = 7;
		dm.enemyEncount = 3;
		dm.enemyBreakOnApp = 2;
		dm.enemyDestroy = 40;
		Run("new StatusScene/Board StatusBoard TextMesh\nnew StatusScene/Left StatusLeftBoard TextMesh\nrun 0.1");
		string[] lines = Text("StatusScene/Board").Split('\n');
		Assert.Equal(new[] { "12.5", "7", "3", "2", "0", "40.0" }, new[] { lines[0], lines[4], lines[5], lines[6], lines[7], lines[8] });
		Assert.Equal("累計生産量\n最大ストック数\n初めて生産した時間\nタップ累計生産量\nタップ数\nエンカウント回数\n撃退した回数\n閉じていた間に撃退した回数\n被害量\n", Text("StatusScene/Left"));
	}

	[Fact]
	public void CharaGrowsAndLevelsUpWithProd()
	{
		DataManager dm = StartGame();
		Run("new StatusChara StatusChara SpriteSetting SpriteRenderer\nset StatusChara StatusChara.diffSize 1\nrun 0.5");
		StatusChara chara = SMonoBehaviour<StatusChara>.Instance;
		// Before any production the character takes the level 0 image.
		Assert.Equal("Chara0", chara.name);
		// A Prod of 100 is enough for level 1, which swaps the sprite path to Chara1.
		dm.Prod = 100;
		Run("run 0.1");
		Assert.Equal(1, dm.charaLevel);
		Assert.Equal("ProdScene/StatusChara/Chara1.png", chara.path);
		dm.Prod = 50000;	// half of Chara1's need
		Run("run 0.1");
		// With diffSize 1, being half way to the next level gives the expected scale of 1.5.
		Assert.Equal(1.5f, chara.transform.localScale.x, 3);
	}

	[Fact]
	public void StageRisesWithSpeedAndSendsWalkers()
	{
		DataManager dm = StartGame();
		// Writes an empty Stage2.png into the persistent image folder. This gives the stage a file
		// to load once the level rises.
		string img = Path.Combine(Application.persistentDataPath, "Img/ProdScene/Stage");
		Directory.CreateDirectory(img);
		File.WriteAllText(Path.Combine(img, "Stage2.png"), string.Empty);
		Run("new Resources/ProdScene/TouchProd/kobito\nnew ProdScene/TouchProd\nnew Stage/Stage SpriteRenderer SpriteSetting\nnew StatusObject StatusObject\nrun 0.5");
		// At level 0 the stage has no sprite.
		Assert.Null(Engine.Find("Stage/Stage").GetComponent<SpriteRenderer>().sprite);
		// One producer and a Speed of 100 for eleven seconds raise the level to 1. The stage then
		// shows its sprite and walkers are sent under TouchProd.
		dm.autoprodNum["AutoProd0"] = 1;
		dm.Speed = 100;
		Run("run 11");
		Assert.Equal(1, dm.charaLevel);
		Assert.NotNull(Engine.Find("Stage/Stage").GetComponent<SpriteRenderer>().sprite);
		Transform[] walkers = Engine.Find("ProdScene/TouchProd").transform.Cast<Transform>().ToArray();
		Assert.True(walkers.Length >= 2 && walkers.All(w => w.name.StartsWith("kobito")));
	}

	[Fact]
	public void AchievementsAreLaidOutAndOpenTheirPopup()
	{
		DataManager dm = StartGame();
		dm.achievement["Enemy0"] = 1;
		dm.achievement["touchProd0"] = 1;
		dm.achievement["story0"] = 0;	// one section after the enemies
		Run(Achievements + "run 0.5");
		// Each unlocked achievement gets a child named after its key, holding the icon under the
		// same name.
		Assert.NotNull(Engine.Find("StatusScene/Achievement/Enemy0/Enemy0"));
		Assert.NotNull(Engine.Find("StatusScene/Achievement/touchProd0/AchieveButton"));
		// touchProd1 has no achievement entry, so it gets no object.
		Assert.Null(Engine.Find("StatusScene/Achievement/touchProd1"));
		Run("send StatusScene/Achievement/Enemy0/AchieveButton OnTouch");
		Assert.Equal("カラス", Text("PopupInit/Popup/Title"));
		Assert.Equal("achievement", SMonoBehaviour<PopupInit>.Instance.shareType);

		// Records the section's y position before another achievement in the same section is
		// unlocked, to compare it after the rebuild.
		float y = Engine.Find("StatusScene/Achievement/touchProd0/AchieveButton").GetComponent<CommonSetting>().y;
		dm.achievement["touchProd1"] = 1;	// the rebuild keeps the section where it was
		Run("run 0.1");
		Assert.Equal(y, Engine.Find("StatusScene/Achievement/touchProd0/AchieveButton").GetComponent<CommonSetting>().y);
	}

	[Fact]
	public void StoryOpensFromItsAchievementScrollsAndSkipsBack()
	{
		DataManager dm = StartGame();
		dm.achievement["story1"] = 1;
		string s = Achievements + "new StoryManager StoryManager\n";
		// Each entry reads "field name components". It creates Resources/Story/name with those
		// components and assigns it to that StoryManager field. For example, "BG BG" creates a
		// bare Resources/Story/BG and sets StoryManager.BG.
		foreach (string p in new[] { "story St SpriteSetting SpriteRenderer", "Text Text SpriteSetting SpriteRenderer CommonSetting", "skipButton Skip SkipButton SpriteRenderer", "BG BG", "Banner Banner", "Filter0 F0", "Filter1 F1" }) {
			string[] w = p.Split(' ');
			s += "new Resources/Story/" + w[1] + " " + string.Join(" ", w.Skip(2)) + "\nset StoryManager StoryManager." + w[0] + " @Resources/Story/" + w[1] + "\n";
		}
		// The text template starts at y 1000 with a bt_start child. Tapping the story1 achievement
		// and the popup button loads the story, and one second then runs.
		Run(s + "new Resources/Story/Text/bt_start\nset Resources/Story/Text CommonSetting.y 1000\nrun 0.5\n" +
			"send StatusScene/Achievement/story1/AchieveButton OnTouch\nsend PopupInit/Popup/Button OnTouch\nrun 1");
		Assert.Equal("Story", Application.loadedLevelName);
		GameObject text = Engine.Find("StoryManager/Text(Clone)");
		// After one second the text has moved below its starting y of 1000 by less than 100.
		Assert.InRange(text.GetComponent<CommonSetting>().y, 900, 999);
		Assert.False(text.transform.FindChild("bt_start").gameObject.activeSelf);
		// The skip button leaves the story level and returns to Main, where the story text is gone
		// and the production scene is shown.
		Run("send StoryManager/Skip(Clone) OnTouch\nrun 0.1");
		Assert.Equal("Main", Application.loadedLevelName);
		Assert.True(text == null);
		Assert.Equal("ProdScene", SMonoBehaviour<SceneCreator>.Instance.nowScene.name);
	}
}

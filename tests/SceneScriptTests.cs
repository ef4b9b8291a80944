/*
 * Builds scenes from text scripts passed to Run and inspects them through Show's text dump. In a
 * script, new creates an object with components, set assigns a field, send calls a method and run
 * advances time. The tests cover pixel placement and camera following, nested sprite paths, the
 * indicator animation, and ButtonUtility's send, create and paging actions.
 */
using UnityEngine;
using Xunit;

public class SceneScriptTests : GameTest
{
	[Fact]
	public void PixelPlacementAndCameraFollowersTrackTheCamera()
	{
		// 画面左上(-3.2, 5.68)からピクセルで置く。カメラも CommonSetting で y 768 → -2 に置く。
		Run("new MainCamera Camera CommonSetting\n" +
			"set MainCamera tag MainCamera\n" +
			"set MainCamera CommonSetting.x 320\n" +
			"set MainCamera CommonSetting.y 768\n" +
			"new Fixed CommonSetting\n" +
			"set Fixed CommonSetting.x 200\n" +
			"set Fixed CommonSetting.y 50\n" +
			"set Fixed CommonSetting.z 1\n" +
			"new Follow CommonSetting\n" +
			"set Follow CommonSetting.x 100\n" +
			"set Follow CommonSetting.y 100\n" +
			"set Follow CommonSetting.isCameraFollow true\n" +
			"new Stick FollowCamera\n" +
			"new Cover CoverManager SpriteRenderer\n" +
			"run 0.1");
		// Positions use 100 pixels per unit from (-3.2, 5.68): x 200 gives -3.2 + 2 = -1.20 and y
		// 50 gives 5.68 - 0.5 = 5.18. The camera's x 320 gives 0 and its y 768 gives -2.
		Assert.StartsWith("Fixed (-1.20, 5.18, 1.00)", Show("Fixed"));
		// Follow's y of 100 pixels alone would give 4.68; as a camera follower it adds the
		// camera's -2, giving 2.68. Its x is not shifted.
		Assert.StartsWith("Follow (-2.20, 2.68, 0.00)", Show("Follow"));
		// Stick takes the camera's position, (0, -2), with z 0.
		Assert.StartsWith("Stick (0.00, -2.00, 0.00)", Show("Stick"));

		// 1268 pixels gives 5.68 - 12.68 = -7.
		Run("set MainCamera CommonSetting.y 1268\nrun 0.1");	// カメラが y -7 へ
		Assert.StartsWith("Fixed (-1.20, 5.18, 1.00)", Show("Fixed"));
		// Fixed stays put, while Follow moves with the camera by the same -5: 2.68 becomes -2.32.
		Assert.StartsWith("Follow (-2.20, -2.32, 0.00)", Show("Follow"));
		Assert.StartsWith("Stick (0.00, -7.00, 0.00)", Show("Stick"));
		// Cover takes the camera's x and y but keeps its own z of 0.5.
		Assert.StartsWith("Cover (0.00, -7.00, 0.50)", Show("Cover"));
	}

	[Fact]
	public void ANestedSpriteFollowsItsParentsPath()
	{
		StartGame();
		Run("new ProdScene/Stage/Moon SpriteRenderer SpriteSetting\nnew ProdScene/Stage SpriteSetting\nrun 0.5");
		// Stage gets its SpriteSetting after Moon exists. The expected path is ProdScene/ followed
		// by Moon's full hierarchy path plus .png.
		Assert.Equal("ProdScene/ProdScene/Stage/Moon.png", Engine.Find("ProdScene/Stage/Moon").GetComponent<SpriteSetting>().path);
	}

	[Fact]
	public void TheIndicatorAnimatesOnlyWhileInUse()
	{
		Run("new Ind Indicator\n" +
			"new Ind/Indicator SpriteRenderer\n" +
			"new Ind/IndicatorBG SpriteRenderer BoxCollider2D\n" +
			"new IM IndicatorManager\n" +
			"run 0.05\n" +
			"send IM Show @IM\n" +
			"run 0.15");
		Renderer r = Engine.Find("Ind/Indicator").GetComponent<Renderer>();
		Assert.True(r.enabled);
		// After Show, 0.15 s in, the sprite is on its first frame; 0.1 s later it is on the
		// second.
		Assert.Contains("sprite=Image/Indicator/img1", Show("Ind/Indicator"));
		Run("run 0.1");
		Assert.Contains("sprite=Image/Indicator/img2", Show("Ind/Indicator"));
		// After 0.7 s more, img1 shows again, so the animation has wrapped to its start.
		Run("run 0.7");		// 8 コマで一巡する
		Assert.Contains("sprite=Image/Indicator/img1", Show("Ind/Indicator"));

		// Hide turns off both the indicator sprite and the background collider and leaves the
		// sprite on img1.
		Run("send IM Hide @IM\nrun 0.5");
		Assert.False(r.enabled);
		Assert.False(Engine.Find("Ind/IndicatorBG").GetComponent<Collider2D>().enabled);
		Assert.Contains("sprite=Image/Indicator/img1", Show("Ind/Indicator"));
	}

	[Fact]
	public void ButtonUtilitySendsCreatesAndPages()
	{
		// Btn sends OnTapForPaging to Pages/Next, which opens Page2 and closes Page1. Make clones
		// Resources/Lib/Panel as Panel1 under Root twice, then once more with isOverWrite set.
		Run("new Resources/Lib/Panel SpriteRenderer\n" +
			"new Resources/Lib/Panel/Label TextMesh\n" +
			"new Root CommonSetting\n" +
			"set Root CommonSetting.x 420\n" +
			"new Pages/Page1\n" +
			"new Pages/Page2\n" +
			"set Pages/Page2 active false\n" +
			"new Pages/Next ButtonUtility\n" +
			"set Pages/Next ButtonUtility.openPagingObj @Pages/Page2\n" +
			"set Pages/Next ButtonUtility.closePagingObj @Pages/Page1\n" +
			"new Btn ButtonUtility\n" +
			"set Btn ButtonUtility.findObjectName Pages/Next\n" +
			"set Btn ButtonUtility.sendMethod OnTapForPaging\n" +
			"new Make ButtonUtility\n" +
			"set Make ButtonUtility.createObjectName Panel1\n" +
			"set Make ButtonUtility.resourcePath Lib/Panel\n" +
			"set Make ButtonUtility.parent @Root\n" +
			"run 0.05\n" +
			"send Btn OnTapForSendMessage\n" +
			"send Make OnTapForCreateObject\n" +
			"send Make OnTapForCreateObject\n" +
			"set Make ButtonUtility.isOverWrite true\n" +
			"send Make OnTapForCreateObject");

		string pages = Show("Pages");
		Assert.Contains("Page1 (inactive)", pages);
		// In the dump an inactive object shows "(inactive)" where an active one shows its
		// position. Page2 now shows coordinates.
		Assert.Contains("  Page2 (0.00", pages);
		// 二度は作り、上書きの三度目は作らない。クローンは親の位置に子ごと置かれる。
		string root = Show("Root");
		Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(root, "Panel1").Count);
		// Root's x of 420 pixels gives -3.2 + 4.2 = 1.00. The clone and its Label child both sit
		// at Root's position.
		Assert.StartsWith("Root (1.00, 5.68, 0.00)\n  Panel1 (1.00, 5.68, 0.00)\n    Label (1.00, 5.68, 0.00) \"\"", root.Replace("\r", ""));
	}
}

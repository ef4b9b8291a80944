/*
 * Drives the account manager through scene scripts: StartAccounts builds a CommonUIDManager with
 * verify text, email and password fields under Form_VLG and waits until it is inited, then SignUp
 * fills the fields and sends ActionSignUp. The tests cover a malformed address refused locally, a
 * good sign-up, chips spent while logged in, the login button's chip bonus, and the error dialog
 * when the server cannot be reached.
 */
using System;
using System.Collections;
using SylaRiaFramework;
using UnityEngine;
using Xunit;

public class AccountTests : GameTest
{
	/// <summary>
	/// Path prefix shared by StartAccounts, which creates the fields below it, and SignUp, which
	/// sets their text.
	/// </summary>
	const string Form = "CommonUIDManager/Form_VLG/";

	CommonUIDManager StartAccounts()
	{
		StartGame();
		Run("new CommonUIDManager CommonUIDManager\n" +
			"new CommonUIDManager/CommonUID_CANVAS\n" +
			"new " + Form + "Verify_LE/Text Text\n" +
			"new " + Form + "Email_LE/InputField InputField\n" +
			"new " + Form + "Password_LE/InputField InputField");
		// Fails the test unless instance is set and inited within 10 seconds of engine time.
		Assert.True(Engine.RunUntil(() => CommonUIDManager.instance != null && CommonUIDManager.instance.inited, 10f));
		return CommonUIDManager.instance;
	}

	void SignUp(string email, string password)
	{
		Run("set " + Form + "Email_LE/InputField InputField.text " + email + "\n" +
			"set " + Form + "Password_LE/InputField InputField.text " + password + "\n" +
			"send CommonUIDManager ActionSignUp x");
	}

	[Fact]
	public void AMalformedEmailIsRefusedBeforeAnythingIsSent()
	{
		CommonUIDManager CUM = StartAccounts();
		SignUp("not-an-email", "abc12345");

		Assert.Equal("メールアドレスの形式が正しくありません", Assert.Single(CUM.errorLists));
		// requestQueue is private, so it is read by reflection; an empty queue shows the address
		// was refused before any request was queued.
		Assert.Empty((IList)typeof(CommonUIDManager).GetField("requestQueue", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(CUM));
		Engine.Run(1f);
		Assert.Equal(string.Empty, CUM.commonUID);
		Assert.Contains("メールアドレスの形式", Show("CommonUIDManager/Form_VLG/Verify_LE"));
	}

	[Fact]
	public void AGoodSignUpLogsIn()
	{
		CommonUIDManager CUM = StartAccounts();
		long before = CUM.gameTime;
		Engine.Run(180f);	// 代役のサーバーの時計もフレーム時間で進む
		Assert.InRange(CUM.gameTime - before, 179, 180);	// 秒の端数を落とさない
		SignUp(NewEmail(), "abc12345");

		Assert.True(Engine.RunUntil(() => CUM.logined, 10f));
		Assert.NotEqual(string.Empty, CUM.commonUID);
		Assert.Empty(CUM.errorLists);
	}

	static string NewEmail()
	{
		// Six hex digits from a new Guid give a different address on each call, so each test signs
		// up a fresh account.
		return "user" + Guid.NewGuid().ToString("N").Substring(0, 6) + "@mail.example";
	}

	[Fact]
	public void ChipsSpentWhileLoggedInLeaveTheAccountAndTheChipServer()
	{
		CommonUIDManager CUM = StartAccounts();
		SignUp(NewEmail(), "abc12345");
		Assert.True(Engine.RunUntil(() => CUM.logined, 10f));
		bool added = false, read = false;
		// Adds 30 chips first, so the balance can pay the 20 spent below.
		ServerManager.instance.ChipAPI("test", 30, delegate(bool res) { added = res; });
		Assert.True(Engine.RunUntil(() => added, 10f));
		int before = User.chip;

		CUM.AddReward(11, string.Empty, -20);	// BoostBuy の払い方。reward_verify が ChipAPI に回す
		Assert.True(Engine.RunUntil(() => User.chip == before - 20, 10f));

		// Zeroing the local count and asking ChipAPI for 0 more reloads the balance, so the next
		// assert checks the server's value rather than the local one.
		User.chip = 0;
		ServerManager.instance.ChipAPI("test", 0, delegate(bool res) { read = res; });
		Assert.True(Engine.RunUntil(() => read, 10f));
		Assert.Equal(before - 20, User.chip);
	}

	[Fact]
	public void ASignUpThatCannotReachTheServerShowsTheErrorDialog()
	{
		CommonUIDManager CUM = StartAccounts();
		Unreachable(() => {
			SignUp(NewEmail(), "abc12345");
			Engine.RunUntil(() => ServerManager.instance.isShowError, 10f);
		});

		Assert.False(CUM.logined);
		Assert.Contains("接続エラー", Show("DialogManager"));
	}

	[Fact]
	public void TheOfficialSiteLoginAddsThePagesPoints()
	{
		StartGame();
		Run("new Login LoginController\n" +
			"new Login/Button\n" +
			"new Login/Label Text\n" +
			"set Login LoginController.Button_Login @Login/Button\n" +
			"set Login LoginController.uiText_Login @Login/Label\n" +
			"run 0.1");
		int before = User.chip;

		Run("send Login ActionLogin");

		Assert.True(Engine.RunUntil(() => User.chip != before, 10f));
		Assert.Equal(before + 100, User.chip);
		Assert.Contains("\"" + Server.GetBind("login_button_name_jp") + "\"", Show("Login"));
	}

	[Fact]
	public void WithTheServerUnreachableTheErrorDialogShowsOnce()
	{
		Unreachable(() => {
			Run("level Main\nnew GameManager DataManager AdManager AD_AdMob AD_AMoAdManager AD_NoahManager AdstirVideoReward");
			Engine.RunUntil(() => ServerManager.instance.isShowError, 10f);
			// Three more seconds give a repeated error time to open a second dialog, which
			// Assert.Single on the dialog's buttons would catch.
			Engine.Run(3f);
		});

		Assert.False(SMonoBehaviour<DataManager>.Instance.isLoadedAll);
		Assert.Single(DialogManager.instance.GetComponentsInChildren<RecieverButton>(true));
		Assert.Contains("接続エラー", Show("DialogManager"));
	}
}

/*
 * Round-trips saved state through the engine's save code: the encrypted system settings file, a
 * backup of the main save to Firebase Storage and its restore, a login that must ask before it
 * replaces another provider, and Lua tables written and read back through named Lua hook
 * functions. Each test rebuilds the root through Setup on a fresh data folder. The class runs in
 * the shared Engine collection because the tests set static state such as the encryption password.
 */
using System.Collections.Generic;
using SLua;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UniRx;
using Xunit;

[Collection("Engine")]
public class SaveDataTests
{
	static m Setup()
	{
		Frames.Reset();
		// Set before any save or load; the first test later changes it to show that loading
		// depends on this static at load time.
		AesCryptgraphy.password = "password";
		var root = TestRoot.Boot();
		root.mainSettings = ScriptableObject.CreateInstance<SoSystemSettings>();
		return root;
	}

	[Fact]
	public void SystemSettingsComeBackEncryptedAndNotUnderAnotherPassword()
	{
		var root = Setup();
		root.systemSaveData = new SystemSaveData() { messageSpeed = 4 };
		root.systemSaveData.volume.se = 0.25f;
		root.SaveSystemSaveData();
		// The field name must not appear in the file text, so the settings are not written as
		// readable JSON.
		Assert.DoesNotContain("messageSpeed", File.ReadAllText(PersistentFile.GetFullPath("savedata/systemSettings.json")));

		root.systemSaveData = null;
		Assert.True(root.LoadSystemSaveData());
		Assert.Equal(4, root.systemSaveData.messageSpeed);
		Assert.Equal(0.25f, root.systemSaveData.volume.se);

		AesCryptgraphy.password = "other";
		// Under another password the load reports failure, and the SE volume comes back as 0.75,
		// not the saved 0.25.
		Assert.False(root.LoadSystemSaveData());
		Assert.Equal(0.75f, root.systemSaveData.volume.se);
	}

	[Fact]
	public void BackupThenRestoreBringsTheSaveBack()
	{
		Setup();
		SignIn.SignInService.LogOut("Facebook");
		ResourceLoadTests.Run(BackupCtl.StaticInitialize());
		var ctl = new BackupCtl();
		ResourceLoadTests.Run(ctl.SignInFirebase(TwitterCtl.instance));
		Assert.Equal(BackupCtl.Result.Success, ctl.result);

		var save = PersistentFile.GetFullPath("savedata/savedata");
		PersistentFile.WriteBytes("savedata/savedata", AesCryptgraphy.EncryptString("return {}"));
		// Kept byte for byte, to compare with what Restore writes back.
		var bytes = File.ReadAllBytes(save);
		ResourceLoadTests.Run(ctl.Backup());
		Assert.Equal(BackupCtl.Result.Success, ctl.result);

		// Overwritten so that a Restore that wrote nothing would fail the comparison below.
		File.WriteAllText(save, "changed");
		ResourceLoadTests.Run(ctl.Restore());
		Assert.Equal(BackupCtl.Result.Success, ctl.result);
		Assert.Equal(bytes, File.ReadAllBytes(save));

		// A backup that can't be read fails and leaves the device's save as it was.
		Firebase.Storage.FirebaseStorage.DefaultInstance.GetReference("ikaitanbouki/users/" + BackupCtl.auth.CurrentUser.UserId + "/savedata").PutBytesAsync(new byte[] { 1, 2, 3 }).Wait();
		System.Exception error = null;
		ctl.Restore().ToObservable().Subscribe(_ => { }, e => error = e);
		// Polls for up to 1000 frames and sleeps 1 ms each time so the storage tasks can finish;
		// the failure arrives through the subscription's error handler.
		Assert.True(Frames.RunUntil(() => { System.Threading.Thread.Sleep(1); return error is BackupCtl.BackupException; }, 1000));
		Assert.Equal(bytes, File.ReadAllBytes(save));
	}

	[Fact]
	public void LoginWhileAnotherProviderIsLoggedInAsksFirst()
	{
		Setup();
		SceneManager.RegisterScene("DialogCommon", () => new GameObject("DialogCommon").AddComponent<SceneCtlTests.TestScene>());
		TestRoot.StartScenes();
		ResourceLoadTests.Run(BackupCtl.StaticInitialize());
		var ctl = new BackupCtl();
		ResourceLoadTests.Run(ctl.Login(TwitterCtl.instance));
		// First cancel: Twitter stays logged in and the result is Cancel. Then ok: Facebook
		// replaces Twitter and the result is Success.
		foreach (var answer in new[] { "cancel", "ok" })
		{
			bool done = false;
			ctl.Login(FacebookCtl.instance).ToObservable().Subscribe(_ => done = true);
			SceneCtlTests.TestScene dialog = null;
			// Answers only after the dialog has run prepare, ready and start, its three TestScene
			// steps.
			Assert.True(Frames.RunUntil(() => (dialog = main.sceneCtl.sceneList.Find(s => s is SceneCtlTests.TestScene) as SceneCtlTests.TestScene) != null && dialog.steps.Count == 3, 100));
			main.sceneCtl.Return(dialog, answer).Subscribe();
			Assert.True(Frames.RunUntil(() => done, 100));
			Assert.Equal(answer == "ok", FacebookCtl.instance.isLogined());
			Assert.Equal(answer != "ok", TwitterCtl.instance.isLogined());
			Assert.Equal(answer == "ok" ? BackupCtl.Result.Success : BackupCtl.Result.Cancel, ctl.result);
		}
	}

	[Fact]
	public void SavedLuaTablesComeBackThroughTheLoadHooks()
	{
		Setup();
		Resources.rootPath = null;
		m.lua = new LuaSvr();
		m.lua.init(null, null);
		var lua = m.lua.luaState;
		// The hooks come in pairs for each save file: getSaveData and applySaveData for the main
		// file, getBgmSaveData and applyBgmSaveData for the BGM file, and noSaveData runs when the
		// main file is missing. The name holds a double quote to exercise escaping.
		lua.doString(@"
require 'TablePersistence'
function resetSaveData() player = { rank = 2, flags = { [3] = true }, name = 'a""b' } bgm = 'town' end
function getSaveData(w) TablePersistence.write(w, player) end
function applySaveData(text) player = TablePersistence.read(text) end
function noSaveData() player = 'none' end
function getBgmSaveData(w) w:write(bgm) end
function applyBgmSaveData(text) bgm = text end
resetSaveData()", "test");
		var mainFile = new List<SaveDataCtl.SaveFile>() { SaveDataCtl.mainSaveFile };
		SaveDataCtl.SaveSaveData(false);
		Assert.False(SaveDataCtl.IsDirtyBgmSaveData());
		// Like the settings file, the main save is not readable text.
		Assert.DoesNotContain("rank", File.ReadAllText(PersistentFile.GetFullPath("savedata/savedata")));

		lua.doString("player = nil bgm = nil");
		SaveDataCtl.LoadSaveData(new List<SaveDataCtl.SaveFile>() { SaveDataCtl.mainSaveFile, SaveDataCtl.bgmSaveFile });
		// Lua numbers come back as doubles, hence 2.0.
		Assert.Equal(2.0, lua["player.rank"]);
		Assert.Equal(true, lua.doString("return player.flags[3]"));
		Assert.Equal("a\"b", lua["player.name"]);
		Assert.Equal("town", lua["bgm"]);

		// With the save deleted, loading the main file runs noSaveData, which sets player to
		// 'none'.
		SaveDataCtl.DeleteSaveData(false);
		SaveDataCtl.LoadSaveData(mainFile);
		Assert.Equal("none", lua["player"]);
	}
}

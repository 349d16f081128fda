using System.Collections.Generic;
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
		Assert.DoesNotContain("messageSpeed", File.ReadAllText(PersistentFile.GetFullPath("savedata/systemSettings.json")));

		root.systemSaveData = null;
		Assert.True(root.LoadSystemSaveData());
		Assert.Equal(4, root.systemSaveData.messageSpeed);
		Assert.Equal(0.25f, root.systemSaveData.volume.se);

		AesCryptgraphy.password = "other";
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
		var bytes = File.ReadAllBytes(save);
		ResourceLoadTests.Run(ctl.Backup());
		Assert.Equal(BackupCtl.Result.Success, ctl.result);

		File.WriteAllText(save, "changed");
		ResourceLoadTests.Run(ctl.Restore());
		Assert.Equal(BackupCtl.Result.Success, ctl.result);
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
		foreach (var answer in new[] { "cancel", "ok" })
		{
			bool done = false;
			ctl.Login(FacebookCtl.instance).ToObservable().Subscribe(_ => done = true);
			SceneCtlTests.TestScene dialog = null;
			Assert.True(Frames.RunUntil(() => (dialog = main.sceneCtl.sceneList.Find(s => s is SceneCtlTests.TestScene) as SceneCtlTests.TestScene) != null && dialog.steps.Count == 3, 100));
			main.sceneCtl.Return(dialog, answer).Subscribe();
			Assert.True(Frames.RunUntil(() => done, 100));
			Assert.Equal(answer == "ok", FacebookCtl.instance.isLogined());
			Assert.Equal(answer != "ok", TwitterCtl.instance.isLogined());
			Assert.Equal(answer == "ok" ? BackupCtl.Result.Success : BackupCtl.Result.Cancel, ctl.result);
		}
	}
}

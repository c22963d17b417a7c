/*
 * Checks how the app starts: the version check against the server, the offline and mobile-data
 * prompts, the stored bundle list, the checksum and data set name checks, and the image targets a
 * loaded bundle builds. Each test starts a Host, whose prepare action edits the server copy or the
 * settings before the app runs. It drives frames through text commands such as wait and tap, then
 * reads the log, the active screens under Canvas and the files in the data folder, and Restart
 * starts again on the same data folder.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;

public class HomeTests
{

	[Fact]
	public void NewerMinorVersionOnTheServerShowsTheUpdateBoxAndLoadsNothing()
	{
		// The server's version file is changed before the first start, so the very first check
		// already sees it.
		using (Host host = new Host(h => File.WriteAllText(Path.Combine(h.Server, "version.txt"), "1.9")))
		{
			host.Do("wait 3");
			Assert.True(Host.Active("Canvas/Splash/UpdateBox"));
			// No line tagged [Loader] means the bundle loader never ran.
			Assert.DoesNotContain("[Loader]", host.Log);
		}
	}

	[Fact]
	public void OfflineWithNoStoredBundlesShowsNoDataUntilARetryOnline()
	{
		using (Host host = new Host(h => h.Settings.Network = NetworkReachability.NotReachable))
		{
			host.Do("wait 1");
			Assert.True(Host.Active("Canvas/Splash/NoDataBox"));
			Assert.DoesNotContain("[Loader]", host.Log);
			host.Do("tap Splash OpenStorePage");
			Assert.Contains("[Application] OpenURL https://play.google.com/", host.Log);
			// Commands run in order, so the retry happens online and the two seconds of frames
			// cover the download.
			host.Do("network wifi", "tap Splash RetryConnection", "wait 2");
			Assert.False(Host.Active("Canvas/Splash/NoDataBox"));
			Assert.Equal(new[] { "Tutorial" }, Host.Screens());
		}
	}

	[Fact]
	public void StoredBundleListServesOfflineAndVersionFilePicksAnotherBundleAndPlatform()
	{
		// An iOS url and version 2 are inserted ahead of the Android version, giving the bundle a
		// second platform with a different version.
		using (Host host = new Host(h => h.ServerFile("bundles.xml", s => s.Replace("<AndroidVersion>", "<IOSUrl>Pages-iOS.unity3d</IOSUrl><IOSVersion>2</IOSVersion><AndroidVersion>"))))
		{
			host.Do("wait 2");
			Assert.Contains("<Bundle Id=\"1001\"", PlayerPrefs.GetString("bundles"));
			// Version reads as the bundle id and the platform's version: the Android entry gives
			// v1001-1, the iOS entry v1001-2.
			Assert.Equal("v1001-1", host.Loader().Version);
			// The private platform field is set by reflection to switch to iOS without restarting.
			Scenes.Field(host.Loader(), "downloadPlatform").SetValue(host.Loader(), LoadAssetBundle.Platform.iOS);
			Assert.Equal(LoadAssetBundle.UpdateState.New, host.Loader().DownloadAvailable());
			Assert.Equal("v1001-2", host.Loader().Version);

			host.Settings.Network = NetworkReachability.NotReachable;
			// Offline, the restart cannot fetch the list, yet the Tutorial still opens from the
			// list kept in PlayerPrefs.
			host.Restart();
			host.Do("wait 2");
			Assert.Contains("[Loader] Could not download the bundles file.", host.Log);
			Assert.Equal(new[] { "Tutorial" }, Host.Screens());

			// A Version.txt in the data folder picks bundle id 1002, which the stored list lacks,
			// so the label shows version 0.
			File.WriteAllText(Path.Combine(host.Data, "Version.txt"), "1002");
			host.Restart();
			host.Do("wait 2");
			Assert.Contains("No asset bundle found with id: 1002", host.Log);
			Assert.Equal("v1002-0", Host.Find("Canvas/Splash/VersionLabel").GetComponent<Text>().text);
		}
	}

	[Fact]
	public void MobileAsksFirstThenLoadsTargetsAndTheCachedBundleLoadsAtOnceLater()
	{
		// Over mobile data the app asks before downloading, so no target exists until StartLoading
		// is tapped.
		using (Host host = new Host(h => h.Settings.Network = NetworkReachability.ReachableViaCarrierDataNetwork))
		{
			host.Do("wait 1");
			Assert.True(Host.Active("Canvas/Splash/InternetBox"));
			Assert.Null(Host.Find("ImageTargets/page1"));
			host.Do("tap Splash StartLoading true", "wait 1");
			Assert.True(File.Exists(Path.Combine(host.Data, "Pages.xml")) && File.Exists(Path.Combine(host.Data, "Pages.dat")));
			foreach (string name in new[] { "page1", "page2" })
			{
				GameObject target = Host.Find("ImageTargets/" + name);
				Assert.Equal(100, target.GetComponent<ImageTargetBehaviour>().GetSize().x);
				Assert.NotNull(target.GetComponent<MeshRenderer>());
				Assert.NotNull(target.GetComponent<PrismarTrackableEventHandler>());
				Assert.NotNull(target.GetComponent<ScanEffectBehaviour>());
				Assert.NotNull(target.GetComponent<TargetSceneController>());
				// Compared to three decimal places.
				Assert.Equal(1.41f, target.GetComponent<BoxCollider>().size.z, 3);
				Assert.Equal("Rainbow Effect", target.transform.GetChild(0).name);
				Assert.Equal(name, target.transform.GetChild(1).name);
				Assert.False(target.transform.GetChild(1).gameObject.activeSelf);
				Assert.Equal("Kleurplaat", target.transform.GetChild(1).FindChild("Model").GetComponent<MeshRenderer>().sharedMaterials[0].name);
			}
			Assert.Equal(new[] { "Tutorial" }, Host.Screens());

			// The bundle cached by the first run counts as Latest on restart, so the Tutorial
			// opens with no prompt.
			host.Restart();
			host.Do("wait 1");
			Assert.Equal(LoadAssetBundle.UpdateState.Latest, host.Loader().DownloadAvailable());
			Assert.Equal(new[] { "Tutorial" }, Host.Screens());
		}
	}

	[Fact]
	public void WrongChecksumLoadsNoTargets()
	{
		// Every Android checksum is replaced by 12345, so the downloaded bundle fails its CRC
		// check.
		using (Host host = new Host(h => h.ServerFile("bundles.xml", s => System.Text.RegularExpressions.Regex.Replace(s, "<AndroidChecksum>\\d+", "<AndroidChecksum>12345"))))
		{
			host.Do("wait 2");
			Assert.Contains("Error: [Loader] CRC Mismatch", host.Log);
			Assert.Equal(0, Host.Find("ImageTargets").transform.childCount);
		}
	}

	[Fact]
	public void DataSetNameOutsideTheDataFolderIsRefused()
	{
		using (Host host = new Host(h => h.ServerFile("bundles.xml", s => s.Replace("<DataSetName>Pages", "<DataSetName>../Pages"))))
		{
			host.Do("wait 2");
			Assert.Contains("Invalid data set name \"../Pages\"", host.Log);
			// No data set file may appear one folder above the data folder, where the ../ name
			// points.
			Assert.False(File.Exists(Path.Combine(host.Data, "..", "Pages.xml")));
			Assert.Equal(0, Host.Find("ImageTargets").transform.childCount);
		}
	}
}

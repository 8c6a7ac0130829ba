using Talrora.Net;
using UnityEngine;
using Xunit;

namespace Talrora.Tests
{
	/// <summary>The start (example host) and the jobs that run by themselves from Scene_Boot.</summary>
	public class StartTests
	{
		[Fact]
		public void BootDownloadsVersionAndTemplatesThenShowsTitle()
		{
			Game.Boot();
			var vm = TalroraApp.SharedInstance.VersionManager;
			Assert.Equal(Game.Server.BaseAddress, vm.GetApiServer());
			Assert.NotNull(TalroraApp.SharedInstance.ItemTemplateManager.Get<tm_house_info>());
			// The version row was saved: the next start finds nothing new to download.
			vm.LoadLocalVersion();
			Assert.False(vm.CheckVersion(VersionType.item));
		}
	}
}

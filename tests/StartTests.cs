using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void FirstSceneLoads()
	{
		Host.Start(Path.Combine(Path.GetTempPath(), "bravetor-test-" + System.Guid.NewGuid().ToString("N")));
		Assert.True(Engine.RunUntil(() => Host.LoadedScenes.Contains(Host.FirstScene), 5));
	}
}

using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void FirstSceneLoads()
	{
		TestApp.Start();
		Assert.True(TestApp.RunUntilScene(Host.FirstScene, 5));
	}
}

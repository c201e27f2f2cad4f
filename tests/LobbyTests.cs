using UnityEngine;
using Xunit;

public class LobbyTests
{
	[Fact]
	public void StartShowsLoadingThenOpensLogin()
	{
		using var h = new Harness();
		h.Run("wait 0.03");
		Assert.Equal("Loader", Engine.CurrentScene);
		Assert.Contains("TextLoading: Loading..100%", h.Show());
		h.Run("wait 0.2");
		Assert.Equal("Login", Engine.CurrentScene);
		Assert.Contains("LabelVersion: v1.0d", h.Show());
	}
}

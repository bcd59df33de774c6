using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine's scene is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests {

	public JobTests() {
		Host.Clear();
	}

	[Fact]
	public void J12_EnemyBarFollowsDeaths() {
		GameObject camera = new GameObject("Main Camera");
		camera.AddComponent<GameTracker>().numEnemies = 4;
		GameObject bar = new GameObject("Bar");
		Image image = bar.AddComponent<Image>();
		bar.AddComponent<EnemyTracker>();
		Host.Frame();
		Assert.Equal(1f, image.fillAmount);
		camera.GetComponent<GameTracker>().IncrementEnemies(-1);
		Host.Frame();
		Assert.Equal(0.75f, image.fillAmount);
	}
}

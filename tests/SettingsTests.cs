/*
 * Checks that the car selector arrows wrap the car index: adding 1 at the last car gives 0, and
 * adding -1 at car 0 gives the last car.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SettingsTests {
	[Fact]
	public void CarArrowsWrapAtBothEnds() {
		Engine.Reset();
		GameObject arrow = new GameObject("CarNext", typeof(MeshRenderer));
		CarSelector next = (CarSelector)arrow.AddComponent(typeof(CarSelector));
		next.addition = 1;
		GUISettingss.selectCar = GUISettingss.Car.Length - 1;
		arrow.SendMessage("OnMouseUp");
		Assert.Equal(0, GUISettingss.selectCar);
		next.addition = -1;
		arrow.SendMessage("OnMouseUp");
		Assert.Equal(GUISettingss.Car.Length - 1, GUISettingss.selectCar);
	}
}

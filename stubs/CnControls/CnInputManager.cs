// Stand-in for CnControls, the on-screen joystick: the host sets the axes that GetAxis returns.
using System.Collections.Generic;

namespace CnControls {
	public static class CnInputManager {
		public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0;
	}
}

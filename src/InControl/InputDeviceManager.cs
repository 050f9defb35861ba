/*
 * Base for input device managers. It keeps a shared device list and gives an Update hook that does
 * nothing here.
 */
using System.Collections.Generic;


namespace InControl
{
	// @cond nodoc
	public class InputDeviceManager
	{
		protected List<InputDevice> devices = new List<InputDevice>();

		public virtual void Update( float updateTime, float deltaTime )
		{
		}
	}
	// @endcond
}

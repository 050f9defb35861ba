/*
 * Defines the contract for reading one control from an input device, as an analog value or a
 * pressed state.
 */
namespace InControl
{
	public abstract class InputControlSource
	{
		public abstract float GetValue( InputDevice inputDevice );
		
		public abstract bool GetState( InputDevice inputDevice );
	}
}

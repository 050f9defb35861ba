/*
 * Converts a hand and an input or output target to an OpenXR-style path string such as
 * "/user/hand/left/input/trigger/value", and parses such paths back. FromPath accepts exactly the
 * strings that ToString produces and returns null for anything else.
 */
using System;
using Newtonsoft.Json;

public class EndpointAndHand
{
	public EndpointTarget Endpoint;
	public WandHand Hand;

	/// <summary>
	/// The hand prefix ends in a slash, so the endpoint part has no leading slash. Enum values not
	/// listed here throw.
	/// </summary>
	public override string ToString()
	{
		var handString = Hand switch
		{
			WandHand.Left => "/user/hand/left/",
			WandHand.Right => "/user/hand/right/",
			_ => throw new ArgumentOutOfRangeException(nameof(Hand), Hand, null)
		};

		var endpointString = Endpoint switch
		{
			EndpointTarget.ButtonA => "input/a/click",
			EndpointTarget.ButtonB => "input/b/click",
			EndpointTarget.ButtonX => "input/x/click",
			EndpointTarget.ButtonY => "input/y/click",
			EndpointTarget.Button1 => "input/select/click",
			EndpointTarget.Button2 => "input/menu/click",
			EndpointTarget.Button3 => "input/thumbstick/click",
			EndpointTarget.Trigger => "input/trigger/value",
			EndpointTarget.ThumbstickHorizontal => "input/thumbstick/x",
			EndpointTarget.ThumbstickVertical => "input/thumbstick/y",
			EndpointTarget.ThumbstickBoth => "input/thumbstick",
			EndpointTarget.PoseAim => "input/aim/pose",
			EndpointTarget.PoseGrip => "input/grip/pose",
			EndpointTarget.Haptic => "output/haptic",
			_ => throw new ArgumentOutOfRangeException(nameof(Endpoint), Endpoint, null)
		};

		return handString + endpointString;
	}

	/// <summary>
	/// Returns null for null input, an unknown hand prefix or an unknown endpoint, and never
	/// throws. For example, "/user/hand/right/input/aim/pose" gives Right and PoseAim.
	/// </summary>
	public static EndpointAndHand FromPath(string path)
	{
		if (path == null)
		{
			return null;
		}
		
		WandHand? hand;
		if (path.StartsWith("/user/hand/left/"))
		{
			hand = WandHand.Left;
			// 16 is the length of "/user/hand/left/", and 17 is the length of the right-hand
			// prefix. Cutting the prefix leaves only the endpoint part to match.
			path = path[16..];
		} else if (path.StartsWith("/user/hand/right/"))
		{
			hand = WandHand.Right;
			path = path[17..];
		}
		else
		{
			return null;
		}

		// Matching is exact and case-sensitive, so trailing slashes or extra segments give null.
		EndpointTarget? endpoint = path switch
		{
			"input/a/click" => EndpointTarget.ButtonA,
			"input/b/click" => EndpointTarget.ButtonB,
			"input/x/click" => EndpointTarget.ButtonX,
			"input/y/click" => EndpointTarget.ButtonY,
			"input/select/click" => EndpointTarget.Button1,
			"input/menu/click" => EndpointTarget.Button2,
			"input/thumbstick/click" => EndpointTarget.Button3,
			"input/trigger/value" => EndpointTarget.Trigger,
			"input/thumbstick/x" => EndpointTarget.ThumbstickHorizontal,
			"input/thumbstick/y" => EndpointTarget.ThumbstickVertical,
			"input/thumbstick" => EndpointTarget.ThumbstickBoth,
			"input/aim/pose" => EndpointTarget.PoseAim,
			"input/grip/pose" => EndpointTarget.PoseGrip,
			"output/haptic" => EndpointTarget.Haptic,
			_ => null
		};

		if (endpoint == null)
		{
			return null;
		}
		
		return new EndpointAndHand
		{
			Endpoint = endpoint.Value,
			Hand = hand.Value
		};
	}
}

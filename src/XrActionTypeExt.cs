/// <summary>
/// Maps raw numeric action-type codes to XrActionType, and returns Unknown for any unlisted value.
/// </summary>
public static class XrActionTypeExt
{
	public static XrActionType ToXrActionType(this ulong value) =>
		value switch
		{
			1 => XrActionType.BooleanInput,
			2 => XrActionType.FloatInput,
			3 => XrActionType.Vector2FInput,
			4 => XrActionType.PoseInput,
			100 => XrActionType.VibrationOutput,
			_ => XrActionType.Unknown
		};
}

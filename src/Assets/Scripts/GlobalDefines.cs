using UnityEngine;
using LiftOff.Defs;

/// <summary>
/// Resource paths (under Resources/) of the text mesh prefabs and the target materials, and the line height of the text meshes.
/// </summary>
public static class GlobalDefines
{
	// Text mesh prefabs (ShadowedTextMesh.Create, RuntimeLoad.AsGameObject)
	public const string SINGLE_SLEEVE_MESH = "Prefabs/Text/SingleSleeveMesh";
	public const string BIG_BIMBO_MESH = "Prefabs/Text/BigBimboMesh";
	public const string KITSU_MESH = "Prefabs/Text/KitsuMesh";

	// Target materials by colour rank (RuntimeLoad.AsMaterial)
	public const string CHARCOAL_TARGET_MAT_FILE_NAME = "Materials/Targets/CharcoalTarget";
	public const string RED_TARGET_MAT_FILE_NAME = "Materials/Targets/RedTarget";
	public const string BLUE_TARGET_MAT_FILE_NAME = "Materials/Targets/BlueTarget";
	public const string YELLOW_TARGET_MAT_FILE_NAME = "Materials/Targets/YellowTarget";
	public const string WHITE_TARGET_MAT_FILE_NAME = "Materials/Targets/WhiteTarget";

	// Height of a line of text of character size 1, in screen units
	private const float LINE_HEIGHT_PER_SIZE = 10f;

	/// <summary>
	/// Height of a line of text of a font mesh at a character size.
	/// </summary>
	public static float LINE_HEIGHT(FontMesh font, float size)
	{
		return size * LINE_HEIGHT_PER_SIZE;
	}
}

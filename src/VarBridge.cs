/// <summary>
/// Hands the sign-in plug-in's answer to the scripts: FBToken is null until sign-in answers, the
/// token after a sign-in, and "Failed" when it fails.
/// </summary>
public class VarBridge {
	public static string FBToken;
}

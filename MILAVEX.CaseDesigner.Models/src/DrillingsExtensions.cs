namespace MILAVEX.CaseDesigner.Models;

public static class DrillingsExtensions
{
	/// <summary>
	///     Deep clone a collection of <see cref="Drilling" />
	/// </summary>
	/// <param name="drillings">Collection to clone</param>
	public static List<Drilling> Clone(this List<Drilling> drillings)
	{
		// Each element is cloned individually, so the new list never shares Drilling instances
		// with the source and change notifications stay separate.
		return drillings.Select(drilling => drilling.Clone()).ToList();
	}
}

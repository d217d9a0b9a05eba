/*
 * AdWordsIDs exposes install conversion id, label and value as static read-only strings.
 */
using UnityEngine;

public static class AdWordsIDs
{
	public static readonly string installConversionID = string.Empty;
	public static readonly string installLabel = string.Empty;
	public static readonly string installValue = string.Empty;
}

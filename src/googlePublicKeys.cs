/*
 * GooglePublicKeys holds public-key parts as Base64 strings: a modulus, an exponent and a full
 * key.
 */
using UnityEngine;
using System.Security.Cryptography;

public static class GooglePublicKeys
{
	public static string ModulusBase64 = @"YOUR_LICENSE_KEY_MODULUS_BASE64";
	public static string PublicBase64 = @"YOUR_LICENSE_PUBLIC_KEY_BASE64";
	public static string ExponentBase64 = @"AQAB";
}

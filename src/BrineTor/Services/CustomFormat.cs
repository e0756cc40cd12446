/*
 * Holds one mutable highlight color value as a six-character string.
 */
using UnityEngine;

namespace BrineTor.Services
{
	public class CustomFormat
	{
		public string HighlightColor = "ee5500";
	}
}

/*
 * Two-valued sign enumeration; Positive is the default zero value.
 */
namespace BigIntegerLibrary
{
	internal enum Sign
	{
		Positive,
		Negative
	}
}

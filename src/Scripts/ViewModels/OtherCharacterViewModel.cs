/*
 * Adds nothing to UserCharacterViewModel and uses its behavior unchanged.
 */
using BrineTor.Messages;
using BrineTor.Models;

public class OtherCharacterViewModel : UserCharacterViewModel
{
}

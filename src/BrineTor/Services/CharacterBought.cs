/*
 * Event data that names a bought character by its integer id.
 */
namespace BrineTor.Services
{
	using System;

    public class CharacterBoughtEventArgs : EventArgs
    {
        public int CharacterId { get; set; }
    }
}

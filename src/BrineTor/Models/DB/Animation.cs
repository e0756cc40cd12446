/*
 * Row model for the animation table, plus a FileName derived from AssetLibraryAnimationId. Setters
 * fill the two int properties and three string properties by property name. All other typed
 * setters do nothing.
 */
using EvdaFen.Data;
using SQLite;

namespace BrineTor.Models.DB
{
	[Table("animation")]
	public class Animation: IDataAccessObject
	{
		public Animation ()
		{
		}
		
		[AutoIncrement,
		Column("animation_id"),
		PrimaryKey]
		public int AnimationId { get; set; }
		
		#region Loading Data 
		/// <summary>
		/// The animation name and the asset library id are both indexed, so either can be used for
		/// lookup.
		/// </summary>
		[Indexed,
		Column("animation_name")]
		public string AnimationName { get; set; }
		[Column("particle_effect_name")]
		public string ParticleEffectName { get; set; }
		[Indexed, Column("asset_library_animation_id")]
		public int AssetLibraryAnimationId { get; set; }
		[Column("animation_type")]
		public string AnimationType { get; set; }
		#endregion

		/// <summary>
		/// FileName is read-only and has no setter case; it always reflects the current id. For
		/// example, id 42 gives "3DPackages/Animation/animation.42.efa", and an unset id of 0 gives
		/// "animation.0.efa" in the same folder.
		/// </summary>
		public string FileName
		{
			get
			{
				return string.Format("3DPackages/Animation/animation.{0}.efa",AssetLibraryAnimationId);
			}
		}

		#region IDataSetter implementation
		/// <summary>
		/// AnimationId and AssetLibraryAnimationId are the only ints. Changing the second one also
		/// changes the result of FileName.
		/// </summary>
		public virtual void SetInt (string columnName, int value)
		{
			switch (columnName){
			case "AnimationId":AnimationId = value;break;
			case "AssetLibraryAnimationId":AssetLibraryAnimationId = value;break;
			}
		}

		public virtual void SetFloat (string columnName, float value)
		{
			
		}

		public virtual void SetDouble (string columnName, double value)
		{
			
		}

		public virtual void SetBool (string columnName, bool value)
		{
			
		}

		/// <summary>
		/// Covers the three string properties; other names leave the object unchanged.
		/// </summary>
		public virtual void SetString (string columnName, string value)
		{
			switch (columnName){
			case "AnimationName":AnimationName = value;break;
			case "ParticleEffectName":ParticleEffectName = value;break;
			case "AnimationType":AnimationType = value;break;
			}
		}

		public virtual void SetDateTime (string columnName, System.DateTime value)
		{
			
		}

		public virtual void SetByte (string columnName, byte value)
		{
			
		}

		public virtual void SetSByte (string columnName, sbyte value)
		{
			
		}

		public virtual void SetInt16 (string columnName, short value)
		{
			
		}

		public virtual void SetUInt16 (string columnName, ushort value)
		{
			
		}

		public virtual void SetUInt32 (string columnName, uint value)
		{
			
		}

		public virtual void SetLong (string columnName, long value)
		{
			
		}

		public virtual void SetDecimal (string columnName, decimal value)
		{
			
		}

		public virtual void SetByteArray (string columnName, byte[] value)
		{
			
		}
		#endregion
	}
}

/*
 * Maps one row of the asset table to an object through sqlite-net attributes, and also lets a
 * loader fill it by property name through the typed Set methods. Each Set method switches on the
 * C# property name, not the SQL column name, so "AssetId" sets AssetId while "asset_id" is
 * ignored. Only SetInt and SetString assign anything; every other typed setter is empty. Four
 * read-only properties build package paths from the texture and template IDs.
 */
using System;
using SQLite;
using EvdaFen.Data;

namespace BrineTor.Models.DB
{
    /// <summary>
    /// The table name "asset" is what sqlite-net uses when creating and querying, so renaming the
    /// class does not change it.
    /// </summary>
    [Table("asset")]
    public class Asset : IDataAccessObject, IDataSetter
    {
        public Asset()
        {
        }

        #region Set Column
        /// <summary>
        /// Handles the six int properties. Any other name, including a misspelled one, falls
        /// through the switch and leaves the object unchanged without an error.
        /// </summary>
        public virtual void SetInt (string columnName, int value)
        {
            switch(columnName)
            {
                case "AssetId":
                    AssetId = value;
                    break;
                case "AppLibraryJsonAssetId":
                    AppLibraryJsonAssetId = value;
                    break;
                case "AppLibrary3DAssetId":
                    AppLibrary3DAssetId = value;
                    break;
                case "AppLibrary3DTextureId":
                    AppLibrary3DTextureId = value;
                    break;
                case "AppLibrary3DTemplateId":
                    AppLibrary3DTemplateId = value;
                    break;
                case "AppLibraryAnimationId":
                    AppLibraryAnimationId = value;
                    break;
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
        /// Strings are assigned exactly as given, so a null value stays null.
        /// </summary>
        public virtual void SetString (string columnName, string value)
        {
            switch(columnName)
            {
                case "AssetName":
                    AssetName = value;
                    break;
                case "AssetType":
                    AssetType = value;
                    break;
                case "JsonData":
                    JsonData = value;
                    break;
                case "JsonType":
                    JsonType = value;
                    break;
            }
        }

        public virtual void SetDateTime (string columnName, DateTime value)
        {
        }

        public virtual void SetByte (string columnName, byte value)
        {
        }

        public virtual void SetSByte (string columnName, sbyte value)
        {
        }

        public virtual void SetInt16 (string columnName, Int16 value)
        {
        }

        public virtual void SetUInt16 (string columnName, UInt16 value)
        {
        }

        public virtual void SetUInt32 (string columnName, UInt32 value)
        {
        }

        public virtual void SetLong (string columnName, long value)
        {
        }

        public virtual void SetDecimal (string columnName, decimal value)
        {
        }

        public virtual void SetByteArray(string columnName, byte[] value)
        {
        }
        #endregion

        #region Assets
        /// <summary>
        /// AutoIncrement lets SQLite assign the key on insert.
        /// </summary>
        [Column("asset_id"), PrimaryKey, AutoIncrement]
        public int AssetId { get; set;}

        [Column("asset_name"), Indexed]
        public string AssetName { get; set; }

        [Column("asset_type"), Indexed]
        public string AssetType { get; set; }

        [Column("json_data")]
        public string JsonData { get; set; }

        [Column("json_type"), Indexed]
        public string JsonType { get; set; }

        /// <summary>
        /// The five app library IDs are plain indexed ints. No foreign key is declared, so nothing
        /// in this class checks that they point at an existing row.
        /// </summary>
        [Column("app_library_json_asset_id"), Indexed]
        public int AppLibraryJsonAssetId { get; set; }

        [Column("app_library_3d_asset_id"), Indexed]
        public int AppLibrary3DAssetId { get; set; }

        [Column("app_library_3d_texture_id"), Indexed]
        public int AppLibrary3DTextureId { get; set; }

        [Column("app_library_3d_template_id"), Indexed]
        public int AppLibrary3DTemplateId { get; set; }

        [Column("app_library_animation_id"), Indexed]
        public int AppLibraryAnimationId { get; set; }
        #endregion

        /// <summary>
        /// Built on every read from AppLibrary3DTextureId. An ID of 42 gives
        /// "3DPackages/Material/texture_c_hd.42.efa", and the default 0 gives the name ending in
        /// ".0.efa".
        /// </summary>
        public string MaterialColorHdPackageFileName 
        { 
            get
            { 
                return string.Format("3DPackages/Material/texture_c_hd.{0}.efa", this.AppLibrary3DTextureId);
            } 
        }

        /// <summary>
        /// Shares the texture ID with the HD and PVR names, so all three material paths change
        /// together when AppLibrary3DTextureId changes.
        /// </summary>
        public string MaterialColorSdPackageFileName 
        { 
            get
            { 
                return string.Format("3DPackages/Material/texture_c_sd.{0}.efa", this.AppLibrary3DTextureId);
            } 
        }

        public string MaterialColorHdPvrPackageFileName 
        { 
            get
            { 
                return string.Format("3DPackages/Material/texture_c_hd_pvr.{0}.efa", this.AppLibrary3DTextureId);
            } 
        }

        /// <summary>
        /// Uses AppLibrary3DTemplateId rather than the texture ID, so an ID of 7 gives
        /// "3DPackages/Template/template.7.efa".
        /// </summary>
        public string TemplatePackageFileName 
        { 
            get
            { 
                return string.Format("3DPackages/Template/template.{0}.efa", this.AppLibrary3DTemplateId);
            } 
        }
    }
}

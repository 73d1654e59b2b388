namespace TalriVia
{
	/// <summary>
	/// Tag data types as the wrapper switches on them; the codes are those of CAS_DATA_TYPE.
	/// </summary>
	public enum CAS_TagDataType
	{
		STRING		= CAS_DATA_TYPE.STRING,
		INTEGER		= CAS_DATA_TYPE.INT,
		DATE_TIME	= CAS_DATA_TYPE.DATE_TIME,
		BASE64_BIN	= CAS_DATA_TYPE.BYTE_BLOCK
	}

	/// <summary>
	/// Tags the wrapper adds itself to open and close a section.
	/// </summary>
	public enum CAS_DefaultTags
	{
		CAS_BEGIN_SECTION	= CASTAG.BEGIN_SECTION,
		CAS_END_SECTION		= CASTAG.END_SECTION
	}
}

namespace TalriVia
{
    /// <summary>
    /// Keys of the UI string table. Program.load_resource_strings loads, for every member, the
    /// message of the same name from FaxConnectorForExchangeUM_Strings.resources, so each member
    /// needs an entry there.
    /// </summary>
    internal enum FaxConnectorForExchangeUM_Strings
    {
        MAIN_WINDOW_TITLE,
        SERVICE,
        TOP_PANEL_BOLD_STRING,
        TOP_PANEL_NORMAL_STRING,
        ERROR_ENCOUNTERED,
        TXT_LOAD_ERROR1,
        TXT_LOAD_ERROR2,
        DETAILS_VIEW,
        ABOUT_TITLE,
        ABOUT_CONTENT, // {0} = file version
        URL_MAIN,
        invalid_product_key_for_program,
        invalid_product_key_need_server,
        removing_program_components,
        RemoteSupportProductName,
        EXPIRATION_DATE_IS, // {0} = long date
        INVALID_FaxConnector_LICENSE,
        STOPPING_SERVICE,
        STARTING_SERVICE
    }

    /// <summary>
    /// Keys of the bitmap table FaxConnectorForExchangeUM_Bitmaps.resources.
    /// </summary>
    internal enum FaxConnectorForExchangeUM_Bitmaps
    {
        MAIN_WINDOW_BANNER
    }
}

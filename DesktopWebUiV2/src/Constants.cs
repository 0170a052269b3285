namespace DesktopWebUiV2
{
    public static class Constants
    {
        /// <summary>
        /// The category that marks components whose symbols come from datasheet templates.
        /// </summary>
        public const string DATASHEET_MODEL_TEMPLATES = "Datasheet Model Templates";
    }
}

namespace Worm.Ui.Wpf.Properties {
    internal partial class Resources {
        
        internal static string EditorStringId_ExpressionEditor_FunctionType_MathItems {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_FunctionType_MathItems", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_FunctionType_StringItems {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_FunctionType_StringItems", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_GetDate_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_GetDate_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_GetDay_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_GetDay_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_GetDayOfWeek_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_GetDayOfWeek_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_GetDayOfYear_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_GetDayOfYear_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_GetHour_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_GetHour_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_GetMilliSecond_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_GetMilliSecond_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_GetMinute_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_GetMinute_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_GetMonth_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_GetMonth_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_GetSecond_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_GetSecond_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_GetTimeOfDay_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_GetTimeOfDay_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_GetYear_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_GetYear_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Greater_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Greater_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_GreaterOrEqual_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_GreaterOrEqual_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_GridFields_Description_Prefix {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_GridFields_Description_Prefix", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Iif_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Iif_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_In_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_In_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Insert_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Insert_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_IsNull_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_IsNull_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_IsNullOrEmpty_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_IsNullOrEmpty_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Len_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Len_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Less_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Less_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_LessOrEqual_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_LessOrEqual_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Like_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Like_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_LocalDateTimeDayAfterTomorrow_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_LocalDateTimeDayAfterTomorrow_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_LocalDateTimeLastWeek_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_LocalDateTimeLastWeek_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_LocalDateTimeNextMonth_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_LocalDateTimeNextMonth_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_LocalDateTimeNextWeek_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_LocalDateTimeNextWeek_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_LocalDateTimeNextYear_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_LocalDateTimeNextYear_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_LocalDateTimeNow_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_LocalDateTimeNow_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_LocalDateTimeThisMonth_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_LocalDateTimeThisMonth_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_LocalDateTimeThisWeek_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_LocalDateTimeThisWeek_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_LocalDateTimeThisYear_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_LocalDateTimeThisYear_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_LocalDateTimeToday_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_LocalDateTimeToday_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_LocalDateTimeTomorrow_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_LocalDateTimeTomorrow_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_LocalDateTimeTwoWeeksAway_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_LocalDateTimeTwoWeeksAway_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_LocalDateTimeYesterday_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_LocalDateTimeYesterday_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Log_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Log_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Log10_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Log10_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Log2Param_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Log2Param_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Lower_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Lower_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Max_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Max_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_MaxAggregate_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_MaxAggregate_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Min_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Min_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_MinAggregate_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_MinAggregate_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Minus_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Minus_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Modulo_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Modulo_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Multiply_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Multiply_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Not_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Not_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_NotEqual_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_NotEqual_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Now_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Now_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Null_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Null_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Operators_Text {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Operators_Text", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Or_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Or_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_PadLeft_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_PadLeft_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_PadLeft3Param_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_PadLeft3Param_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_PadRight_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_PadRight_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_PadRight3Param_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_PadRight3Param_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Parameters_Text {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Parameters_Text", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Plus_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Plus_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Power_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Power_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Remove_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Remove_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Replace_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Replace_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Reverse_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Reverse_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Rnd_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Rnd_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Round_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Round_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Round2Param_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Round2Param_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Sign_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Sign_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Sin_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Sin_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_SingleAggregate_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_SingleAggregate_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Sinh_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Sinh_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Sqr_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Sqr_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_StartsWith_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_StartsWith_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Substring2param_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Substring2param_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Substring3param_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Substring3param_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_SumAggregate_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_SumAggregate_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Tan_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Tan_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Tanh_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Tanh_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Title {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Title", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Today_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Today_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_ToDecimal_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_ToDecimal_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_ToDouble_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_ToDouble_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_ToFloat_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_ToFloat_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_ToInt_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_ToInt_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_ToLong_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_ToLong_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_ToStr_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_ToStr_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Trim_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Trim_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_True_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_True_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Upper_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Upper_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_UtcNow_Description {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_UtcNow_Description", resourceCulture);
            }
        }
        
        internal static string EditorStringId_ExpressionEditor_Variables_Text {
            get {
                return ResourceManager.GetString("EditorStringId.ExpressionEditor_Variables_Text", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseAnyOf {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseAnyOf", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseBeginsWith {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseBeginsWith", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseBetween {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseBetween", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseBetweenAnd {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseBetweenAnd", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseContains {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseContains", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseDoesNotContain {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseDoesNotContain", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseDoesNotEqual {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseDoesNotEqual", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseEndsWith {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseEndsWith", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseEquals {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseEquals", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseGreater {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseGreater", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseGreaterOrEqual {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseGreaterOrEqual", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseIsBeyondThisYear {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseIsBeyondThisYear", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseIsEarlierThisMonth {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseIsEarlierThisMonth", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseIsEarlierThisWeek {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseIsEarlierThisWeek", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseIsEarlierThisYear {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseIsEarlierThisYear", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseIsLastWeek {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseIsLastWeek", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseIsLaterThisMonth {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseIsLaterThisMonth", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseIsLaterThisWeek {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseIsLaterThisWeek", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseIsLaterThisYear {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseIsLaterThisYear", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseIsNextWeek {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseIsNextWeek", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseIsNotNull {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseIsNotNull", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseIsNotNullOrEmpty {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseIsNotNullOrEmpty", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseIsNull {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseIsNull", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseIsNullOrEmpty {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseIsNullOrEmpty", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseIsOutlookIntervalLastWeek {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseIsOutlookIntervalLastWeek", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseIsOutlookIntervalNextWeek {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseIsOutlookIntervalNextWeek", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseIsOutlookIntervalToday {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseIsOutlookIntervalToday", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseIsOutlookIntervalTomorrow {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseIsOutlookIntervalTomorrow", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseIsOutlookIntervalYesterday {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseIsOutlookIntervalYesterday", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseIsPriorThisYear {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseIsPriorThisYear", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseIsToday {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseIsToday", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseIsTomorrow {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseIsTomorrow", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseIsYesterday {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseIsYesterday", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseLess {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseLess", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseLessOrEqual {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseLessOrEqual", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseLike {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseLike", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseLocalDateTimeDayAfterTomorrow {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseLocalDateTimeDayAfterTomorrow", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseLocalDateTimeLastWeek {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseLocalDateTimeLastWeek", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseLocalDateTimeNextWeek {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseLocalDateTimeNextWeek", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseLocalDateTimeNow {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseLocalDateTimeNow", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseLocalDateTimeThisWeek {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseLocalDateTimeThisWeek", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseLocalDateTimeToday {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseLocalDateTimeToday", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseLocalDateTimeTomorrow {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseLocalDateTimeTomorrow", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseLocalDateTimeTwoWeeksAway {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseLocalDateTimeTwoWeeksAway", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseLocalDateTimeYesterday {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseLocalDateTimeYesterday", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseNoneOf {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseNoneOf", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseNotBetween {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseNotBetween", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterClauseNotLike {
            get {
                return ResourceManager.GetString("EditorStringId.FilterClauseNotLike", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterCriteriaInvalidExpression {
            get {
                return ResourceManager.GetString("EditorStringId.FilterCriteriaInvalidExpression", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterCriteriaInvalidExpressionEx {
            get {
                return ResourceManager.GetString("EditorStringId.FilterCriteriaInvalidExpressionEx", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterCriteriaToStringBetween {
            get {
                return ResourceManager.GetString("EditorStringId.FilterCriteriaToStringBetween", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterCriteriaToStringBinaryOperatorBitwiseAnd {
            get {
                return ResourceManager.GetString("EditorStringId.FilterCriteriaToStringBinaryOperatorBitwiseAnd", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterCriteriaToStringBinaryOperatorBitwiseOr {
            get {
                return ResourceManager.GetString("EditorStringId.FilterCriteriaToStringBinaryOperatorBitwiseOr", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterCriteriaToStringBinaryOperatorBitwiseXor {
            get {
                return ResourceManager.GetString("EditorStringId.FilterCriteriaToStringBinaryOperatorBitwiseXor", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterCriteriaToStringBinaryOperatorDivide {
            get {
                return ResourceManager.GetString("EditorStringId.FilterCriteriaToStringBinaryOperatorDivide", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterCriteriaToStringBinaryOperatorEqual {
            get {
                return ResourceManager.GetString("EditorStringId.FilterCriteriaToStringBinaryOperatorEqual", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterCriteriaToStringBinaryOperatorGreater {
            get {
                return ResourceManager.GetString("EditorStringId.FilterCriteriaToStringBinaryOperatorGreater", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterCriteriaToStringBinaryOperatorGreaterOrEqual {
            get {
                return ResourceManager.GetString("EditorStringId.FilterCriteriaToStringBinaryOperatorGreaterOrEqual", resourceCulture);
            }
        }
        
        internal static string EditorStringId_FilterCriteriaToStringBinaryOperatorLess {
            get {
                return ResourceManager.GetString("EditorStringId.FilterCriteriaToStringBinaryOperatorLess", resourceCulture);
            }
        }
    }
}

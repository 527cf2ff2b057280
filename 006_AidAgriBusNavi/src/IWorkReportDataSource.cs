/*
 * Supplies work-report views with task record documents, the current date and a name for each
 * field key.
 */
using Android.Graphics;
using Firebase.Firestore;
using static Aid.AgriBusNavi.FirestoreService;
using System;
using System.Collections.Generic;

namespace Aid.AgriBusNavi
{
    public interface IWorkReportDataSource
    {
        List<TaskRecordItemDocuments> TaskRecordItemDocuments { get; }
        DateTime CurrentDate { get; }
        string FieldName(string fieldKey);
    }
}

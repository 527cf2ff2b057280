/*
 * Receives taps on work-report task records, as a single item or as a list.
 */
using System.Collections.Generic;
using static Aid.AgriBusNavi.FirestoreService;

namespace Aid.AgriBusNavi
{
    public interface IWorkReportActionListener
    {
        void OnTapTaskRecordItem(TaskRecordItemDocuments taskRecordItem);
        void OnTapTaskRecordItems(List<TaskRecordItemDocuments> taskRecordItems);
    }
}

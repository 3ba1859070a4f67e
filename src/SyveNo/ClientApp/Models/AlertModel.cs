/*
 * Plain data holder for an alert's id, title, text and timestamp.
 */
using System;

namespace SyveNo.ClientApp.Models
{
    public class AlertModel : ModelBase
    {
        public int AlertId { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public DateTime AlertTimeStamp { get; set; }
    }
}

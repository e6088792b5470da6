/*
 * Stores a file attached to one Project, on the many side of the aggregated Project.FileAttachment
 * collection. Each save stamps the current security user's text and the local time into persisted
 * fields, and UpdatedBy formats those two values for display.
 */
using System;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using DevExpress.ExpressApp;

namespace WINAPP.Module
{
    public class ProjectAttachment : FileAttachmentBase
    {

        #region ProjectInformation
        
        /// <summary>
        /// Written only by OnSaving, never through a property, so no change notification
        /// accompanies them.
        /// </summary>
        [Persistent("last_upd_user")]
        private String last_upd_user;
        [Persistent("last_upd_ts")]
        private DateTime last_upd_ts;
        private string remarks;
        protected Project project;
        
        public ProjectAttachment(DevExpress.Xpo.Session session) : base(session)
		{
		}
		
		/// <summary>
		/// Records who saved the attachment and when, on every save.
		/// </summary>
		protected override void OnSaving() {
            base.OnSaving();
            last_upd_user = SecuritySystem.CurrentUser.ToString();
            last_upd_ts = DateTime.Now;
        }
        
        /// <summary>
        /// Empty string until the first save. Otherwise shows, for example, "admin at : 05/03/2024
        /// 14:30".
        /// </summary>
        public String UpdatedBy
        {
        	get
        	{
        		if (last_upd_user == null)
        			return "";
        		else
            	return (last_upd_user + " at : " + last_upd_ts.ToString("dd/MM/yyyy HH:mm"));
        	}
        }
        
        #region Associations
		/// <summary>
		/// Setting Project also updates that project's FileAttachment collection, through the
		/// shared association name.
		/// </summary>
		[Persistent]
		[Association("Project-ProjectAttachment")]
		public Project Project
		{
			get { return project; }
			set { SetPropertyValue<Project>("Project", ref project, value); }
		}
		
		public string Remarks
        {
        	get { return remarks; }
        	set
        	{
        		// Equal text returns at once, so no change notification is raised.
        		if(remarks==value){
        			return ;
        		}
				SetPropertyValue<string>("Remarks", ref remarks, value);
        	}
        }		
        
        #endregion
        #endregion

	}
}

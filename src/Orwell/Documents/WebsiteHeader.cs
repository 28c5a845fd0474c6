/*
 * Represents the header an online presence shows across its websites, as a document with its own
 * chunk and link counts. Its Get methods return only those own counts, which a Website adds to its
 * totals unless it excludes the header. Its Update methods ask the reader, when one exists, to
 * refresh each website the presence returns. Website.LoadImages fills its images and sets its done
 * flag, and UnloadAllAssetBundles clears that flag.
 */
using Orwell.Applications;
using Orwell.Documents;
using UnityEngine;


namespace Orwell.Documents
{
	public class WebsiteHeader : Document
	{
        public OnlinePresence _presence;
        public ImageAsset[] _imageAssets;
        public bool _imagesPopulated = false;

		public override void UpdateUnprocessedChunkCount()
		{
		    if(ApplicationManager.Reader != null)
			{
			    // Refreshes by each website's _id, whereas Website itself refreshes by a base id.
			    foreach(Website website in _presence.GetDocuments())
                {
                    ApplicationManager.Reader.UpdateUnprocessedChunkCount(website._id);
                }
			}
		}

		public override void UpdateUndiscoveredChunkAndUnvisitedLinkCount()
		{
		    if(ApplicationManager.Reader != null)
			{
			    foreach(Website website in _presence.GetDocuments())
                {
                   ApplicationManager.Reader.UpdateUndiscoveredChunkAndUnvisitedLinkCount(website._id);
                }
			}
		}

		public override void UpdateIgnoredChunkCount()
		{
		    if(ApplicationManager.Reader != null)
			{
			   foreach(Website website in _presence.GetDocuments())
                {
                    ApplicationManager.Reader.UpdateIgnoredChunkCount(website._id);
                }
			}
		}

		public override int GetUndiscoveredChunkAndUnvisitedLinkCount()
		{
			return UndiscoveredChunkCount + UnvisitedLinkCount;
		}

		public override int GetUnprocessedChunkCount()
		{
			return UnprocessedChunkCount;
		}

		public override int GetIgnoredChunkCount()
		{
			return IgnoredChunkCount;
		}

		protected override void SetDocumentType()
		{
			_documentType = DocumentType.WebsiteHeader;
		}
	}
}

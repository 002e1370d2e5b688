/*
 * Fetches one page of messages of a given scope from the API and fills a MessageModel with the
 * result.
 */
using System;
using System.Threading.Tasks;

namespace Rendator
{
    public class NotificationService : BaseService
    {
        public NotificationService()
            : base () {
        }

        public async Task<DataTransferObject<MessageModel>> GetAllMessages(IServiceResponse listener, int page, string messageType, int count = 20)
		{

			var model = new MessageModel();

            // For messageType "event" this gives "api/messages?scope=event" before UrlHelper adds
            // page and count parameters; the path is unescaped before the GET.
            string getPath = string.Format("api/messages?scope={0}", messageType);

            getPath = UrlHelper.AddPageQueryParam(getPath, page, count);

			return await GetAsync<MessageModel>(System.Uri.UnescapeDataString(getPath),
                CustomHeaders,
                model, listener);

		}
    }
}

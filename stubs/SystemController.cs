// Stand-in for the system service's controller, which is not here: it holds only the actions that
// call the server's message publisher and project archive.
using System.IO;
using System.Threading.Tasks;
using Melmedex.Artemis.Contracts.Data.Administrative;
using Melmedex.Artemis.Module.Contracts.Messaging;
using Melmedex.Artemis.Module.Contracts.Persistence;
using Microsoft.AspNetCore.Mvc;

namespace Melmedex.Artemis.Services.System
{
    /// <summary>
    /// Stand-in for the system controller.
    /// </summary>
    [ApiController]
    [Route("api/system")]
    public class SystemController : ControllerBase
    {
        private readonly IMessagePublisher _publisher;
        private readonly IFileManager _fileManager;

        /// <summary>
        /// Constructs the controller.
        /// </summary>
        public SystemController(IMessagePublisher publisher, IFileManager fileManager)
        {
            _publisher = publisher;
            _fileManager = fileManager;
        }

        /// <summary>
        /// Gets the endpoint that clients receive messages at.
        /// </summary>
        [HttpGet("messaging")]
        public MessagingEndpoint GetMessaging()
        {
            return _publisher.GetEndpoint(HttpContext);
        }

        /// <summary>
        /// Gets the project as a zip archive.
        /// </summary>
        [HttpGet("project")]
        public IActionResult GetProject()
        {
            var stream = new MemoryStream();
            _fileManager.Archive(stream);
            stream.Position = 0;
            return File(stream, "application/zip", "project.zip");
        }

        /// <summary>
        /// Replaces the project with the zip archive in the request body.
        /// </summary>
        [HttpPut("project")]
        public async Task<IActionResult> PutProject()
        {
            var stream = new MemoryStream();
            await Request.Body.CopyToAsync(stream);
            stream.Position = 0;
            _fileManager.Unarchive(stream);
            return Ok();
        }
    }
}

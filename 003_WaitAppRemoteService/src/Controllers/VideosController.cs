/*
 * Serves the pages that list, create, edit and delete rows of the Video table, and relays playback
 * commands to every connected SignalR client. Each control action builds a VideoControlMessage,
 * sends it to all clients through the hub method "Send", then redirects to Index. The data actions
 * all read and write through one injected ApplicationDbContext. DeletePath and DeleteMissingVideos
 * return bare status codes rather than views, and the rescan helper rebuilds the table from the
 * video files in one folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using EXNP.Video.Player.Messaging;
using WaitApp.Remote.Service.Data;
using WaitApp.Remote.Service.Messaging;
using WaitApp.Remote.Service.Models;
using Microsoft.IdentityModel.Tokens;

namespace WaitApp.Remote.Service.Controllers
{
    public class VideosController : Controller
    {
        private readonly ApplicationDbContext _context;
        /// <summary>
        /// Broadcasts only to all clients; no action here targets a single connection or group.
        /// </summary>
        private IHubContext<VideoControlMessageHub> _hubContext;
        private readonly IHostingEnvironment _hostingEnvironment;

        public VideosController(ApplicationDbContext dbContext, IHubContext<VideoControlMessageHub> hubContext, IHostingEnvironment hostingEnvironment)
        {
            _context = dbContext;
            _hubContext = hubContext;
            _hostingEnvironment = hostingEnvironment;
        }

        public async Task<IActionResult> Play(Guid? id)
        {
            // A missing or empty id still sends PLAY with the RESTART option, but with null title
            // and path, so receivers get a play command that names no video.
            if (!id.HasValue || id.Value == Guid.Empty)
            {
                await _hubContext.Clients.All.SendAsync("Send", new VideoControlMessage(1, Guid.Empty, null, 
                    VideoControlAction.PLAY, null, VideoControlOptions.RESTART));
                return RedirectToAction("Index");
            }

            var video = await _context.Video.SingleOrDefaultAsync(m => m.ID == id);
            // An unknown id sends nothing and redirects without an error.
            if (video == null) return RedirectToAction("Index");

            // Title and Path are sent exactly as stored, so receivers get the same path string
            // that was saved at Create or rescan time.
            await _hubContext.Clients.All.SendAsync("Send", new VideoControlMessage(1, Guid.Empty, video.Title,
                        VideoControlAction.PLAY, video.Path, VideoControlOptions.RESTART));
            return RedirectToAction("Index");
        }

        /// <summary>
        /// The commands from here to Fastforward use the shorter message constructor, which carries
        /// no path or options; the same holds for ResetHard and ResetSoft.
        /// </summary>
        public async Task<IActionResult> Pause()
        {
            await _hubContext.Clients.All.SendAsync("Send", new VideoControlMessage(1, Guid.Empty, null, 
                VideoControlAction.PAUSE));
            return RedirectToAction("Index");
        }

        public async Task<IActionResult> Stop()
        {
            await _hubContext.Clients.All.SendAsync("Send", new VideoControlMessage(1, Guid.Empty, null,
                VideoControlAction.STOP));
            return RedirectToAction("Index");
        }

        public async Task<IActionResult> Restart()
        {
            await _hubContext.Clients.All.SendAsync("Send", new VideoControlMessage(1, Guid.Empty, null, 
                VideoControlAction.RESTART));
            return RedirectToAction("Index");
        }

        public async Task<IActionResult> Rewind()
        {
            await _hubContext.Clients.All.SendAsync("Send", new VideoControlMessage(1, Guid.Empty, null, 
                VideoControlAction.REWIND));
            return RedirectToAction("Index");
        }

        public async Task<IActionResult> Fastforward()
        {
            await _hubContext.Clients.All.SendAsync("Send", new VideoControlMessage(1, Guid.Empty, null, 
                VideoControlAction.FASTFORWARD));
            return RedirectToAction("Index");
        }

        public async Task<IActionResult> Details(Guid? id)
        {
            // Both a missing id and an unknown id return 404 rather than redirecting, unlike Play.
            if (!id.HasValue) return NotFound();

            var video = await _context.Video.SingleOrDefaultAsync(m => m.ID == id);
            if (video == null) return NotFound();

            return View(video);
        }

        public async Task<IActionResult> ResetHard()
        {
            await _hubContext.Clients.All.SendAsync("Send", new VideoControlMessage(1, Guid.Empty, null, 
                VideoControlAction.HARDRESET));
            return RedirectToAction("Index");
        }
        
        public async Task<IActionResult> ResetSoft()
        {
            await _hubContext.Clients.All.SendAsync("Send", new VideoControlMessage(1, Guid.Empty, null, 
                VideoControlAction.SOFTRESET));
            return RedirectToAction("Index");
        }

        public IActionResult Create()
        {
            return View();
        }

        [HttpPost]
        public async Task<IActionResult> Create([Bind("ID,Title,Path,CreatedOn,ModifiedOn,Duration")] Video video, IFormFile imageFile)
        {
            if (ModelState.IsValid)
            {
                // A row with the same Path already existing makes the request redirect without
                // saving or reporting anything. This makes Path unique in practice for rows added
                // here.
                if (await _context.Video.SingleOrDefaultAsync(m => m.Path == video.Path) != null) return RedirectToAction("Index");
                // Image is not in the Bind list, so an uploaded file is the only way a new row
                // gets image bytes. An absent or zero-length file leaves Image unset.
                if (imageFile != null && imageFile.Length > 0)
                {
                    // The whole upload is buffered in memory before it is stored.
                    using (var ms = new MemoryStream())
                    {
                        await imageFile.CopyToAsync(ms);
                        video.Image = ms.ToArray();
                    }
                }

                // Overwrites any ID bound from the form, so the server always picks the key.
                video.ID = Guid.NewGuid();


                _context.Add(video);
                await _context.SaveChangesAsync();
                return RedirectToAction("Index");
            }
            return View(video);
        }

        private async Task<IActionResult> RescanOwnCloud()
        {
            if (ModelState.IsValid)
            {
                // The folder path and extension are written to ViewData and then read back from it
                // below.
                ViewData["VideoDir"] = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "ownCloud");
                ViewData["SupportedExt"] = ".mp4";
                // Takes the table name from the EF model so the raw SQL follows the entity's
                // mapping.
                var videoTableName = _context.Model.FindEntityType(typeof(Video)).GetTableName();
                try
                {
                    _context.Database.ExecuteSqlRaw($"TRUNCATE TABLE [{videoTableName}]");
                }
                catch (Exception ex)
                {
                    // A failed truncate is only logged, and the loop below still runs. The scanned
                    // files are then added alongside the existing rows.
                    Console.WriteLine(ex.Message);
                }
                
                // Only the top level of the folder is scanned, and ".mp4" must match exactly, so a
                // file ending in ".MP4" is skipped.
                var files = GetFilesByExtensions(new DirectoryInfo(ViewData["VideoDir"] as string), ViewData["SupportedExt"] as string);
                foreach(FileInfo file in files)
                {
                    // Title is the file name with its extension. Duration is always zero, and ID
                    // is left unassigned here.
                    Video video = new Video {
                        Path = file.FullName,
                        CreatedOn = file.CreationTimeUtc,
                        ModifiedOn = file.LastWriteTimeUtc,
                        Title = file.Name,
                        Duration = new TimeSpan(0,0,0)
                    };
                    _context.Add(video);
                }

                // All scanned rows are saved in one SaveChanges call.
                await _context.SaveChangesAsync();

                return RedirectToAction("Index");
            }

            // Returns null instead of a result when model state is invalid.
            return null;
        }

        public async Task<IActionResult> Index()
        {
            return View(await _context.Video.ToListAsync());
        }

        public async Task<IActionResult> Edit(Guid? id)
        {
            if (!id.HasValue) return NotFound();

            var video = await _context.Video.SingleOrDefaultAsync(m => m.ID == id);
            if (video == null) return NotFound();
            return View(video);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(Guid id, [Bind("ID,Title,Path,CreatedOn,ModifiedOn,Duration")] Video video)
        {
            // The id in the route must equal the bound ID, so a form cannot edit a different row
            // than the one in its URL.
            if (id != video.ID)
            {
                return NotFound();
            }

            if (ModelState.IsValid)
            {
                try
                {

                    _context.Update(video);
                    // Update marks every property as modified. Image is excluded from the Bind
                    // list and arrives null, so it is unmarked here to keep the stored bytes.
                    _context.Entry(video).Property(v => v.Image).IsModified = false;
                    await _context.SaveChangesAsync();
                }
                catch (DbUpdateConcurrencyException)
                {
                    // On a concurrency conflict, a row that has since been deleted gives 404. Any
                    // other conflict is rethrown.
                    if (!VideoExists(video.ID))
                    {
                        return NotFound();
                    }
                    else
                    {
                        throw;
                    }
                }
                return RedirectToAction("Index");
            }
            return View(video);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Clear()
        {
            if (ModelState.IsValid)
            {
                // Marks every row in the table for deletion, and one SaveChanges call then removes
                // them all.
                _context.Video.RemoveRange(_context.Video);
                _context.SaveChanges();
            }
            return RedirectToAction("Index");
        }

        public async Task<IActionResult> Delete(Guid? id)
        {
            if (!id.HasValue) return NotFound();

            var video = await _context.Video.SingleOrDefaultAsync(m => m.ID == id);

            if (video == null) return NotFound();

            return View(video);
        }

        public async Task<IActionResult> DeletePath(string path)
        {
            // Null or blank input is rejected before any decoding.
            if (string.IsNullOrWhiteSpace(path)) return NotFound();

            try
            {
                // The path arrives Base64Url-encoded. Malformed input throws FormatException,
                // which is caught below as 404.
                path = Base64UrlEncoder.Decode(path);

                var video = await _context.Video.SingleOrDefaultAsync(m => m.Path == path);

                if (video == null)
                    return NotFound();

                _context.Video.Remove(video);

                await _context.SaveChangesAsync();

                // Returns 200 with no redirect.
                return Ok();
            }
            catch (FormatException)
            {
                return NotFound();
            }
            
        }

        // POST: Videos/Delete/5
        [HttpPost, ActionName("Delete")]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> DeleteConfirmed(Guid id)
        {

            // Shares the action name "Delete" with the GET method above; the POST verb selects
            // this one.
            var video = await _context.Video.SingleOrDefaultAsync(m => m.ID == id);
            if (video == null) return NotFound();

            _context.Video.Remove(video);

            await _context.SaveChangesAsync();

            return RedirectToAction("Index");
        }

        private bool VideoExists(Guid id)
        {
            // Runs a synchronous query; it is used only after a concurrency failure in Edit.
            return _context.Video.Any(e => e.ID == id);
        }

        public static IEnumerable<FileInfo> GetFilesByExtensions(DirectoryInfo dir, params string[] extensions)
        {
            if (extensions == null)
                throw new ArgumentNullException("extensions");
            // Lazily yields the files at the top level of the folder whose Extension, including
            // its leading dot, exactly equals one of the given strings.
            return dir.EnumerateFiles().Where(f => extensions.Contains(f.Extension));
        }
        
        public async Task<IActionResult> DeleteMissingVideos()
        {
            try
            {
                // Loads every row, then checks each stored path against the server's file system.
                // Rows whose file is missing, or whose path is null, are removed in a single save.
                var videos = await _context.Video.ToListAsync();
                foreach (var video in videos)
                {
                    if (!System.IO.File.Exists(video.Path)) 
                        _context.Video.Remove(video);
                }

                await _context.SaveChangesAsync();
            }
            catch (Exception)
            {
                // Any exception returns 500 without a body.
                return StatusCode(StatusCodes.Status500InternalServerError);
            }

            return Ok();
        }
    }
}

/*
 * Reads, creates, updates and deletes work slips, their time entries and their parts through one
 * Entity Framework context, and turns a slip into a rebuilt-engine record. A slip that is not
 * stored yet starts from the fixed template in createWorkSlip. SaveWorkSlip then either inserts it
 * or copies its fields onto the tracked row, and asks the notification service for a notice when a
 * stored slip first reaches WorkCompleted. Deleting a slip only clears Active, and the
 * status-filtered listing and the search skip inactive slips, while time entries and parts are
 * removed for good. Every change ends in SaveChanges on the shared context, so entities tracked by
 * one call stay tracked for later calls on the same instance.
 */
using TorriLix.Data;
using TorriLix.Repository.Context;
using TorriLix.Repository.ViewModels;
using Microsoft.EntityFrameworkCore;

namespace TorriLix.Repository.Controllers
{
    public class WorkSlipLA : IWorkSlipLA
    {
        /// <summary>
        /// Shared by every method here. Entities found or added in one call remain tracked, and
        /// later SaveChanges calls persist them.
        /// </summary>
        private readonly VelroRenContext _context;
        private readonly INotificationLA _notificationsLA;

        public WorkSlipLA(VelroRenContext context, INotificationLA notificationLA)
        {
            _context = context;
            _notificationsLA = notificationLA;
        }

        /// <summary>
        /// A null id returns an unsaved template from createWorkSlip. Otherwise Tasks and
        /// SlipCategories are loaded with the slip, and work hours and both part lists come from
        /// separate queries that replace those properties. A missing row throws
        /// NullReferenceException, not null.
        /// </summary>
        public WorkSlip GetWorkSlip(int? id)
        {
            if (id == null)
                return createWorkSlip();

            var slip = _context.Slips
                .Include(x => x.Tasks)
                .Include(x => x.SlipCategories)
                .Where(x => x.Id == id)
                .FirstOrDefault()
                    ?? throw new NullReferenceException("Aucun WorkSlip retrouvé pour cet identifiant.");

            slip.WorkHours = _context.WorkTime
                .Where(x => x.WorkSlipId == id)
                .ToList();

            // Both part lists are ordered by Id, so stored parts come back in key order; the work
            // hours have no ordering.
            slip.CylinderHeadParts = _context.HeadSlipParts
                .Where(x => x.WorkSlipId == id)
                .OrderBy(x => x.Id)
                .ToList();

            slip.EngineParts = _context.EngineSlipParts
                .Where(x => x.WorkSlipId == id)
                .OrderBy(x => x.Id)
                .ToList();

            return slip;
        }

        /// <summary>
        /// Builds the blank form for a new slip: 7 categories, 10 tasks (5 Normal, then 5
        /// Advanced), 5 head parts and 26 engine parts, all unselected or not required. The slip
        /// starts active in WorkInIncoming.
        /// </summary>
        private WorkSlip createWorkSlip()
        {
            var slip = new WorkSlip
            {
                SlipCategories = new List<SlipCategory>
                {
                    new() { Name = "Tête", Selected = false },
                    new() { Name = "Moteur", Selected = false },
                    new() { Name = "Bloc", Selected = false },
                    new() { Name = "Crank", Selected = false },
                    new() { Name = "Véhicule", Selected = false },
                    new() { Name = "Cylindre", Selected = false },
                    new() { Name = "Divers", Selected = false }
                },
                Tasks = new List<WorkTask>
                {
                    new() { Name = "Magnaflux", Selected = false, TaskType = TaskType.Normal },
                    new() { Name = "Test de pression", Selected = false, TaskType = TaskType.Normal },
                    new() { Name = "Planer", Selected = false, TaskType = TaskType.Normal },
                    new() { Name = "Enlever 2 valves", Selected = false, TaskType = TaskType.Normal },
                    new() { Name = "Complet", Selected = false, TaskType = TaskType.Normal },
                    new() { Name = "Installer guide de bronze", Selected = false, TaskType = TaskType.Advanced },
                    new() { Name = "Installer guide de fonte", Selected = false, TaskType = TaskType.Advanced },
                    new() { Name = "Sortir studs cassés", Selected = false, TaskType = TaskType.Advanced },
                    new() { Name = "Installer helicoil", Selected = false, TaskType = TaskType.Advanced },
                    new() { Name = "Planer surface manifold", Selected = false, TaskType = TaskType.Advanced }
                },
                CylinderHeadParts = new List<HeadSlipPart>
                {
                    new() { Name = "Stem seals", Required = false },
                    new() { Name = "Guides", Required = false },
                    new() { Name = "Valves d'intake", Required = false },
                    new() { Name = "Valves d'exhaust", Required = false },
                    new() { Name = "Valve springs", Required = false }
                },
                EngineParts = new List<EngineSlipPart>
                {
                    new() { Name = "Transport", Required = false },
                    new() { Name = "Pistons", Required = false },
                    new() { Name = "Rings", Required = false },
                    new() { Name = "Main bearings", Required = false },
                    new() { Name = "Rods bearings", Required = false },
                    new() { Name = "Bushing conn. rod", Required = false },
                    new() { Name = "Rod bolt", Required = false },
                    new() { Name = "Thrust washer", Required = false },
                    new() { Name = "Camshaft", Required = false },
                    new() { Name = "Camshaft bushings", Required = false },
                    new() { Name = "Head set", Required = false },
                    new() { Name = "Lower set", Required = false },
                    new() { Name = "Head bolts", Required = false },
                    new() { Name = "Lifters", Required = false },
                    new() { Name = "Oil pump", Required = false },
                    new() { Name = "Timing kit", Required = false },
                    new() { Name = "Thermostat", Required = false },
                    new() { Name = "Freeze plugs", Required = false },
                    new() { Name = "Huile", Required = false },
                    new() { Name = "Filtre à l'huile", Required = false },
                    new() { Name = "Filtre à gaz", Required = false },
                    new() { Name = "Spark plugs", Required = false },
                    new() { Name = "Straps", Required = false },
                    new() { Name = "Brake Cleaner", Required = false },
                    new() { Name = "Primer", Required = false },
                    new() { Name = "Peinture", Required = false }

                },
                CreatedOn = DateTime.Now,
                Status = WorkSlipStatus.WorkInIncoming,
                Active = true

            };

            // Copying CreatedOn keeps both dates equal; a second DateTime.Now call could give a
            // slightly later value.
            slip.WorkSlipDate = slip.CreatedOn;

            return slip;
        }

        /// <summary>
        /// Inserts when Id is 0 or less, otherwise updates the stored slip field by field and
        /// returns the tracked entity. Unknown positive ids throw NullReferenceException.
        /// </summary>
        public WorkSlip SaveWorkSlip(WorkSlip workSlip)
        {
            // A completion date is kept only while the status is WorkCompleted; moving a slip back
            // to WorkInProgress, for example, erases its date.
            if (workSlip.Status != WorkSlipStatus.WorkCompleted)
            {
                workSlip.CompletedDate = null;
            }

            if (workSlip.Id > 0)
            {
                var existingSlip = _context.Slips.Find(workSlip.Id)
                    ?? throw new NullReferenceException("Aucun WorkSlip retrouvé pour cet identifiant.");

                // Read before the status is overwritten, so the completion check after SaveChanges
                // can compare the old and new values.
                var oldStatus = existingSlip.Status;

                existingSlip.Customer = workSlip.Customer;
                existingSlip.CustomerPhone = workSlip.CustomerPhone;
                existingSlip.WorkSlipDate = workSlip.WorkSlipDate;
                existingSlip.HeadCastingNumber = workSlip.HeadCastingNumber;
                existingSlip.BlockCastingNumber = workSlip.BlockCastingNumber;
                existingSlip.CrankCastingNumber = workSlip.CrankCastingNumber;
                existingSlip.EngineOrVehiculeInfos = workSlip.EngineOrVehiculeInfos;
                existingSlip.Problem = workSlip.Problem;
                existingSlip.OtherTasksInfos = workSlip.OtherTasksInfos;
                existingSlip.Notes = workSlip.Notes;
                // Part rows with a null or empty Name are dropped, so unfilled form rows are not
                // stored; the same filter runs on insert.
                existingSlip.CylinderHeadParts = workSlip.CylinderHeadParts.Where(x => !string.IsNullOrEmpty(x.Name)).ToList();
                existingSlip.EngineParts = workSlip.EngineParts.Where(x => !string.IsNullOrEmpty(x.Name)).ToList();
                existingSlip.SlipCategories = workSlip.SlipCategories;
                existingSlip.Tasks = workSlip.Tasks;
                existingSlip.Status = workSlip.Status;
                existingSlip.CompletedDate = workSlip.CompletedDate;
                // Null and empty both become an empty string, so this column is never stored as
                // null through this path.
                existingSlip.OtherEmployeTaskInfos = !string.IsNullOrEmpty(workSlip.OtherEmployeTaskInfos) ? workSlip.OtherEmployeTaskInfos : string.Empty;

                // The slip is saved before the notification, so a notice is only created once the
                // completed status is written.
                _context.SaveChanges();

                // Fires only on the transition into WorkCompleted; saving a slip that was already
                // completed again creates no second notice.
                if (oldStatus != WorkSlipStatus.WorkCompleted && workSlip.Status == WorkSlipStatus.WorkCompleted)
                {
                    _notificationsLA.SaveNotification(new Notification
                    {
                        SlipId = existingSlip.Id,
                        CustomerName = existingSlip.Customer ?? ""
                    });
                }

                return existingSlip;
            }
            else
            {
                // New slips are always stored as active, whatever the caller sent. Add tracks the
                // whole graph, and after SaveChanges the returned entity carries its generated
                // key.
                workSlip.CylinderHeadParts = workSlip.CylinderHeadParts.Where(x => !string.IsNullOrEmpty(x.Name)).ToList();
                workSlip.EngineParts = workSlip.EngineParts.Where(x => !string.IsNullOrEmpty(x.Name)).ToList();
                workSlip.Active = true;

                var addedSlip = _context.Add(workSlip);

                _context.SaveChanges();
                return addedSlip.Entity;
            }
        }

        /// <summary>
        /// Returns false for an unknown id instead of throwing, and otherwise returns true only
        /// when SaveChanges reports at least one written row.
        /// </summary>
        public bool SendWorkSlipTo(int workSlipId, WorkSlipStatus status)
        {
            var workSlip = _context.Slips.Find(workSlipId);

            if (workSlip is null)
            {
                return false;
            }

            workSlip.Status = status;

            return _context.SaveChanges() > 0;
        }

        /// <summary>
        /// One display label per status value, five in all, in the order they are listed.
        /// </summary>
        public IEnumerable<WorkSlipAvailableStatus> GetWorkSlipAvailableStatus()
        {
            return new List<WorkSlipAvailableStatus>
            {
                new() { Name = "Travaux à venir", Status = WorkSlipStatus.WorkInIncoming },
                new() { Name = "Travaux en attente", Status = WorkSlipStatus.WorkInWaiting },
                new() { Name = "Travaux en cours", Status = WorkSlipStatus.WorkInProgress },
                new() { Name = "Travaux terminés", Status = WorkSlipStatus.WorkCompleted },
                new() { Name = "Soumissions diverses", Status = WorkSlipStatus.DiversSlip }
            };
        }

        public IEnumerable<Employe> GetAvailableEmployes()
        {
            return _context.Employes.OrderBy(x => x.Id).ToList();
        }

        /// <summary>
        /// With no status, every slip is returned, inactive ones included, ordered only by
        /// importance. With a status, only active slips match. Important ones come first, then
        /// completed slips by newest CompletedDate and all others by newest WorkSlipDate.
        /// </summary>
        public IList<WorkSlip> GetWorkSlips(WorkSlipStatus? status = null)
        {
            if (status == null)
            {
                return _context.Slips.OrderByDescending(x => x.MarkedAsImportant).ToList();
            }

            return status == WorkSlipStatus.WorkCompleted
                ? _context.Slips.Where(x => x.Active && x.Status == status).OrderByDescending(x => x.MarkedAsImportant).ThenByDescending(x => x.CompletedDate).ToList()
                : _context.Slips.Where(x => x.Active && x.Status == status).OrderByDescending(x => x.MarkedAsImportant).ThenByDescending(x => x.WorkSlipDate).ToList();
        }

        /// <summary>
        /// A null or empty status array returns an empty list without querying. Both date bounds
        /// are inclusive and compare full timestamps, so an endDate at midnight excludes slips
        /// later that same day.
        /// </summary>
        public IList<WorkSlip> SearchWorkSlips(WorkSlipStatus[] statuses, DateTime startDate, DateTime endDate)
        {
            if (statuses == null || !statuses.Any())
            {
                return new List<WorkSlip>();
            }

            return _context.Slips
                .Where(x => x.Active && statuses.Contains(x.Status) && x.WorkSlipDate >= startDate && x.WorkSlipDate <= endDate)
                .OrderByDescending(x => x.WorkSlipDate)
                .ToList();
        }

        /// <summary>
        /// Soft delete: the row stays and only Active is cleared, which hides it from the filtered
        /// lists and the search.
        /// </summary>
        public bool DeleteWorkSlip(int id)
        {
            var workslip = _context.Slips.Find(id)
                ?? throw new NullReferenceException("Aucun bon de travail retrouvé pour cet identifiant.");

            workslip.Active = false;

            return _context.SaveChanges() > 0;
        }

        /// <summary>
        /// Toggles the flag, so a second call undoes the first.
        /// </summary>
        public bool MarkWorkSlipAsImportant(int id)
        {
            var workslip = _context.Slips.Find(id)
                ?? throw new NullReferenceException("Aucun bon de travail retrouvé pour cet identifiant.");

            workslip.MarkedAsImportant = !workslip.MarkedAsImportant;

            return _context.SaveChanges() > 0;
        }

        /// <summary>
        /// Saves the slip first through SaveWorkSlip, so an update or insert and any completion
        /// notice happen before the engine record exists. Notes, model, customer and parts come
        /// from the saved slip. Hours, dates and casting numbers are read from the slip passed in.
        /// </summary>
        public RebuiltEngine ConvertIntoRebuiltEngine(WorkSlip slip, string noEngine)
        {
            var workslip = SaveWorkSlip(slip);

            // Customer and phone are joined with no space: customer "A" with phone "123" gives
            // "A(123)", and an empty phone gives "A". A null CompletedDate falls back to the
            // current time for both dates.
            var engine = new RebuiltEngine
            {
                EngineNo = noEngine,
                Notes = workslip.Notes,
                Model = workslip.EngineOrVehiculeInfos,
                Customer = workslip.Customer + (!string.IsNullOrEmpty(workslip.CustomerPhone) ? "(" + workslip.CustomerPhone + ")" : ""),
                WorkTime = slip.WorkHours.Sum(x => x.TotalHours).ToString(),
                CompletedDate = slip.CompletedDate ?? DateTime.Now,
                DeliveryDate = slip.CompletedDate ?? DateTime.Now,
                CrankNo = slip.CrankCastingNumber,
                HeadNo = slip.HeadCastingNumber,
                Active = true,
            };


            // The four loops put required head parts first, then required engine parts, then the
            // head and engine parts that are not required, so required items lead engine.Parts.
            foreach (var item in workslip.CylinderHeadParts.Where(x => x.Required))
            {
                engine.Parts.Add(item.DuplicateForRebuiltEngine());
            }

            foreach (var item in workslip.EngineParts.Where(x => x.Required))
            {
                engine.Parts.Add(item.DuplicateForRebuiltEngine());
            }

            foreach (var item in workslip.CylinderHeadParts.Where(x => !x.Required))
            {
                engine.Parts.Add(item.DuplicateForRebuiltEngine());
            }

            foreach (var item in workslip.EngineParts.Where(x => !x.Required))
            {
                engine.Parts.Add(item.DuplicateForRebuiltEngine());
            }

            // Collects builder names once each, in the order of first appearance. Entries with
            // EmployeId 5 use their own EmployeName instead of a table lookup. An id with no
            // matching employee contributes an empty name, which is also added once.
            var listEmploye = _context.Employes.ToList();
            List<string> builders = new List<string>();
            foreach (var workTime in slip.WorkHours)
            {
                var name = "";
                if (workTime.EmployeId != 5)
                {
                    var employe = listEmploye.FirstOrDefault(x => x.Id == workTime.EmployeId);
                    if (employe is not null)
                    {
                        name = employe.Name;
                    }
                }
                else
                {
                    name = workTime.EmployeName;
                }

                if (!builders.Contains(name))
                {
                    builders.Add(name);
                }
            }

            engine.Builders = string.Join(", ", builders);
            // Written by its own SaveChanges, separate from the slip save earlier in this method.
            _context.RebuiltEngines.Add(engine);
            _context.SaveChanges();
            return engine;
        }

        /// <summary>
        /// Merges one employee's submitted time entries into the slip's hours after loading that
        /// collection explicitly. Entries with Id 0, or whose Id is not among this slip's hours,
        /// are added with employeId stamped on them. Matches get their times, date and name copied,
        /// and their EmployeId is left as stored.
        /// </summary>
        public IList<WorkTime> SaveWorkTimes(int workSlipId, int employeId, IList<WorkTime> workTimes)
        {
            var workslip = _context.Slips.Find(workSlipId) 
                ?? throw new NullReferenceException("Aucun bon de travail retrouvé pour cet identifiant.");
            _context.Entry(workslip).Collection(x => x.WorkHours).Load();

            foreach (var workTime in workTimes)
            {
                var savedtime = workTime.Id == 0 ? null : workslip.WorkHours.FirstOrDefault(x => x.Id == workTime.Id);
                if (savedtime is null)
                {
                    workTime.EmployeId = employeId;
                    workslip.WorkHours.Add(workTime);
                }
                else
                {
                    savedtime.TotalHours = workTime.TotalHours;
                    savedtime.StartTime = workTime.StartTime;
                    savedtime.EndTime = workTime.EndTime;
                    savedtime.Date = workTime.Date;
                    savedtime.EmployeName = workTime.EmployeName;
                }
            }

            _context.SaveChanges();

            // Returns only this employee's entries on the slip, including ones stored before and
            // not sent in this call.
            return workslip.WorkHours.Where(x => x.EmployeId == employeId).ToList();
        }

        /// <summary>
        /// Returns null for an unknown id rather than throwing, unlike the delete methods.
        /// </summary>
        public WorkTime GetWorkTime(int workTimeId)
        {
            return _context.WorkTime.Find(workTimeId);
        }

        /// <summary>
        /// Hard delete; an unknown id throws NullReferenceException before anything is removed.
        /// </summary>
        public bool DeleteWorkTime(int workTimeId)
        {
            var workTime = _context.WorkTime.Find(workTimeId)
                ?? throw new NullReferenceException("Aucune entrée de temps retrouvée pour cet identifiant.");

            _context.WorkTime.Remove(workTime);

            return _context.SaveChanges() > 0;
        }

        /// <summary>
        /// The row is removed from the table, not just hidden from the slip.
        /// </summary>
        public bool DeleteHeadSlipPart(int id)
        {
            var item = _context.HeadSlipParts.Find(id)
                    ?? throw new NullReferenceException("Aucune pièce retrouvée pour cet identifiant.");

            _context.HeadSlipParts.Remove(item);

            return _context.SaveChanges() > 0;
        }

        /// <summary>
        /// Same pattern as DeleteHeadSlipPart, applied to the engine part table.
        /// </summary>
        public bool DeleteEngineSlipPart(int id)
        {
            var item = _context.EngineSlipParts.Find(id)
                ?? throw new NullReferenceException("Aucune pièce retrouvée pour cet identifiant.");

            _context.EngineSlipParts.Remove(item);

            return _context.SaveChanges() > 0;
        }
    }
}

/*
 * Stores and reads rebuilt-engine records and their part lines through one database context. A
 * null id yields an unsaved template with a default part list, which the save method then inserts
 * because its Id is not positive. Saving with a positive Id copies chosen fields onto the stored
 * row instead. Engine deletion only clears Active, which hides the row from both list queries,
 * while part deletion removes the row outright.
 */
using TorriLix.Data;
using TorriLix.Repository.Context;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorriLix.Repository.Controllers
{
    public class RebuiltEngineLA : IRebuiltEngineLA
    {
        /// <summary>
        /// Every method writes through this shared context and calls SaveChanges before returning.
        /// </summary>
        private readonly VelroRenContext _context;
        public RebuiltEngineLA(VelroRenContext context)
        {
            _context = context;
        }

        public RebuiltEngine GetRebuiltEngine(int? engineId = null)
        {
            if (engineId == null)
            {
                return createRebuiltEngine();
            }

            // A missing id throws NullReferenceException with this message instead of returning
            // null.
            var rebuiltEngine = _context.RebuiltEngines.Where(x => x.Id == engineId).FirstOrDefault() ?? throw new NullReferenceException("Aucun RebuiltEngine retrouvé pour cet identifiant.");
            // Sorting on the boolean puts parts with a positive Quantity first, then orders by Id;
            // for example Id 1 qty 0, Id 2 qty 3 and Id 3 qty 1 come back as 2, 3, 1.
            rebuiltEngine.Parts = _context.RebuiltEngineParts.Where(x => x.RebuiltEngineId == engineId).OrderByDescending(x => x.Quantity > 0).ThenBy(x => x.Id).ToList();

            return rebuiltEngine;
        }

        /// <summary>
        /// Builds an engine that is not yet tracked, with both dates set to now, Active true and 31
        /// named part lines with no other values set.
        /// </summary>
        private RebuiltEngine createRebuiltEngine()
        {
            return new RebuiltEngine()
            {
                CompletedDate = DateTime.Now,
                DeliveryDate = DateTime.Now,
                Active = true,
                Parts = new List<RebuiltEnginePart>()
                {
                    new RebuiltEnginePart() { Name = "Transport" },
new RebuiltEnginePart() { Name = "Stem seals" },
new RebuiltEnginePart() { Name = "Guides" },
new RebuiltEnginePart() { Name = "Valves d'intake" },
new RebuiltEnginePart() { Name = "Valves d'exhaust" },
new RebuiltEnginePart() { Name = "Valve springs" },
new RebuiltEnginePart() { Name = "Pistons" },
new RebuiltEnginePart() { Name = "Rings" },
new RebuiltEnginePart() { Name = "Main bearings" },
new RebuiltEnginePart() { Name = "Rods bearings" },
new RebuiltEnginePart() { Name = "Bushing conn. rod" },
new RebuiltEnginePart() { Name = "Rod bolt" },
new RebuiltEnginePart() { Name = "Thrust washer" },
new RebuiltEnginePart() { Name = "Camshaft" },
new RebuiltEnginePart() { Name = "Camshaft bushings" },
new RebuiltEnginePart() { Name = "Head set" },
new RebuiltEnginePart() { Name = "Lower set" },
new RebuiltEnginePart() { Name = "Head bolts" },
new RebuiltEnginePart() { Name = "Lifters" },
new RebuiltEnginePart() { Name = "Oil pump" },
new RebuiltEnginePart() { Name = "Timing kit" },
new RebuiltEnginePart() { Name = "Thermostat" },
new RebuiltEnginePart() { Name = "Freeze plugs" },
new RebuiltEnginePart() { Name = "Huile" },
new RebuiltEnginePart() { Name = "Filtre à l'huile" },
new RebuiltEnginePart() { Name = "Filtre à gaz" },
new RebuiltEnginePart() { Name = "Spark plugs" },
new RebuiltEnginePart() { Name = "Straps" },
new RebuiltEnginePart() { Name = "Brake cleaner" },
new RebuiltEnginePart() { Name = "Primer" },
new RebuiltEnginePart() { Name = "Peinture" }
                }
            };
        }

        public RebuiltEngine SaveRebuiltEngine(RebuiltEngine engine)
        {
            if (engine.Id > 0)
            {
                // Copies only the listed fields, so the stored CompletedDate and Active are kept
                // whatever the caller sends.
                RebuiltEngine dbEngine = _context.RebuiltEngines.Find(engine.Id) ?? throw new NullReferenceException("Aucun RebuiltEngine retrouvé pour cet identifiant.");

                // Update the database engine's properties with the  passed engine
                dbEngine.Notes = engine.Notes;                
                // Part lines with a null or empty Name are left out of the list assigned here; the
                // insert path keeps them.
                dbEngine.Parts = engine.Parts.Where(x => !string.IsNullOrEmpty(x.Name)).ToList();
                dbEngine.EngineNo = engine.EngineNo;
                dbEngine.DeliveryDate = engine.DeliveryDate;
                dbEngine.Model = engine.Model;
                dbEngine.Builders = engine.Builders;
                dbEngine.CrankNo = engine.CrankNo;
                dbEngine.HeadNo = engine.HeadNo;
                dbEngine.WorkTime = engine.WorkTime;
                _context.SaveChanges();

                return dbEngine;
            }
            else
            {
                // Create a new RebuiltEngine
                engine.Active = true;
                // Active is forced to true on insert, and the returned entry's Entity is the
                // tracked engine.
                var newEngine = _context.RebuiltEngines.Add(engine);
                _context.SaveChanges();
                return newEngine.Entity;
            }
        }

        public IList<RebuiltEngine> GetRebuiltEngines()
        {
            return _context.RebuiltEngines.Where(x => x.Active).OrderByDescending(x => x.DeliveryDate).ToList();
        }

        public IList<RebuiltEngine> GetRebuiltEngines(DateTime startDate, DateTime endDate)
        {
            // Both bounds are inclusive and compared with their time part, so an endDate at
            // midnight takes in only completions up to that instant; results are still sorted by
            // DeliveryDate.
            return _context.RebuiltEngines.Where(x => x.Active && x.CompletedDate >= startDate && x.CompletedDate <= endDate).OrderByDescending(x => x.DeliveryDate).ToList();
        }

        public bool DeleteRebuiltEngine(int id)
        {
            RebuiltEngine engine = _context.RebuiltEngines.Find(id) ?? throw new NullReferenceException("Aucun moteur rebati retrouvé pour cet identifiant.");
            engine.Active = false;

            // If the engine was already inactive, no change may be detected, so this can return
            // false.
            return _context.SaveChanges() > 0;
        }

        public bool DeleteRebuiltEnginePart(int id)
        {
            RebuiltEnginePart part = _context.RebuiltEngineParts.Find(id) ?? throw new NullReferenceException("Aucune pièce retrouvée pour cet identifiant.");
            // Unlike engines, a part is removed from the table rather than flagged.
            _context.RebuiltEngineParts.Remove(part);
            return _context.SaveChanges() > 0;
        }
    }
}

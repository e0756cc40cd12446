using System;
using System.Collections.Generic;
using System.Linq;
using Cirrious.CrossCore;
using EvdaFen.Services.ScheduledNotification;

namespace BrineTor.Services
{
    /// <summary>
    /// A class which manages the scheduling of notifications.
    /// </summary>
    public class MgrScheduledNotificationService : IScheduledNotificationService
    {
        /// <summary>
        /// The random number generator.
        /// </summary>
        private Random Random = new Random();

        /// <summary>
        /// Initializes a new instance of the <see cref="MgrScheduledNotificationService"/> class.
        /// </summary>
        /// <param name="notificationService">The notification service.</param>
        public MgrScheduledNotificationService(IScheduledNotificationService notificationService)
        {
            this.NotificationService = notificationService;
        }

        /// <summary>
        /// Gets or sets the notification service.
        /// </summary>
        /// <value>The notification service.</value>
        private IScheduledNotificationService NotificationService
        {
            get;
            set;
        }

        /// <summary>
        /// Time slot notifications. Each type of notification maps to a list of possible notifications.
        /// </summary>
        private static readonly IDictionary<string, IList<string>>
            TimeSlotNotifications =
                new Dictionary<string, IList<string>>
                    {
                        { "StructureBuilt", new[]
                            {
                                "{0} is finished. Your guests can't wait to try it!",
                                "{0} has completed. Your guests can't wait for you to open it!"
                            }
                        },
                        { "StructureUpgraded", new[] 
                            { 
                                "{0} is upgraded. Your guests can't wait to see the improvements!" 
                            }
                        },
                        { "ItemCrafted", new[] 
                            { 
                                "{0} is ready at the {1}. Come pick it up!" 
                            }
                        }
                    };

        /// <summary>
        /// The time slot start times.
        /// </summary>
        private static readonly int[] TimeSlotStartTimes = new[] 
            {
                0, // 0-1
                1, // 1-3
                3, // 3-6
                6, // 6-12
                12, // 12-24
                24, // 24-36
                36, // 36-48
                48, // 48-96
                96, // 96-120
                120 // 120+
            };

        /// <summary>
        /// The default set of notifications. Maps a number of days to a set of possible notifications.
        /// </summary>
        private static readonly IDictionary<int, IList<string>> DefaultNotifications = new Dictionary<int, IList<string>>
                                                              {
                                                                  {
                                                                      1,
                                                                      new[]
                                                                          {
                                                                              "Paradise is calling, Come back to the island.",
                                                                              "Discover paradise! Let's get back to the resort!",
                                                                              "The beach needs cleaning! Come back to Paradise!"
                                                                          }
                                                                      },
                                                                  {
                                                                      2,
                                                                      new[]
                                                                          {
                                                                              "Everyone's thirsty! Come back to Paradise.",
                                                                              "Jon lost the coconuts! You better help him at the resort!",
                                                                              "Stella thinks the resort is fab! Come join her!"
                                                                          }
                                                                      },
                                                                  {
                                                                      4,
                                                                      new[]
                                                                          {
                                                                              "Jon is looking for you, Come back to Paradise!",
                                                                              "Paradise is a tap away! Let's go!"
                                                                          }
                                                                      },
                                                                  {
                                                                      6,
                                                                      new[]
                                                                          {
                                                                              "Guests need coconuts! Come back to the resort!",
                                                                              "Discover something new! Let's explore the Paradise!",
                                                                              "What's the scoop? Jenny misses you in Paradise!"
                                                                          }
                                                                      },
                                                                  {
                                                                      7,
                                                                      new[]
                                                                          {
                                                                              "Guests want to meet you, Come back to Paradise!",
                                                                              "Paradise is growing! Let's get back to your guests!"
                                                                          }
                                                                      },
                                                                  {
                                                                      14,
                                                                      new[]
                                                                          {
                                                                              "It's lonely in Paradise, Come to the island!",
                                                                              "Jon misses you! Go see him in Paradise!"
                                                                          }
                                                                      }
                                                              };

        /// <summary>
        /// Schedules a notification.
        /// </summary>
        /// <param name="secondsFromNow">The notification delay in seconds.</param>
        /// <param name="text">The notification text.</param>
        /// <param name="action">The notification action.</param>
        public void ScheduleNotification(int secondsFromNow, string text, string action = "")
        {
            Mvx.TaggedTrace(this.GetType().Name, "{0} {1}", secondsFromNow, text);

            // The action argument is not passed on; the inner service always gets an empty action.
            this.NotificationService.ScheduleNotification(secondsFromNow, text, string.Empty);
        }

        /// <summary>
        /// Cancels the notifications.
        /// </summary>
        public void CancelNotifications()
        {
            Mvx.TaggedTrace(this.GetType().Name, "CancelNotifications");

            this.NotificationService.CancelNotifications();

            Mvx.TaggedTrace(this.GetType().Name, "CancelNotifications Completed");
        }

        /// <summary>
        /// Schedules the notifications.
        /// </summary>
        public void ScheduleNotifications()
        {
            Mvx.TaggedTrace(this.GetType().Name, "ScheduleNotifications");

            // Everything pending is cancelled first, so calling this again replaces the schedule
            // rather than adding duplicates.
            this.NotificationService.CancelNotifications();

            UserDataService userDataService;
            // Time slot notifications need a resolvable UserDataService; the default notifications
            // below are scheduled either way.
            if (Mvx.TryResolve(out userDataService))
            {
                this.ScheduleTimeSlotNotifications(userDataService);
            }

            this.ScheduleDefaultNotifications();

            Mvx.TaggedTrace(this.GetType().Name, "ScheduleNotifications Completed");
        }

        /// <summary>
        /// Schedules the time slot notifications.
        /// </summary>
        /// <param name="userDataService">The user data service.</param>
        private void ScheduleTimeSlotNotifications(UserDataService userDataService)
        {
            Mvx.TaggedTrace(this.GetType().Name, "ScheduleTimeSlotNotifications");

            // One entry per range in TimeSlotStartTimes, indexed by SlotIndex, so at most one
            // notification is sent per range.
            var timeSlots = new TimeSlot[TimeSlotStartTimes.Length];

            AddForStructureBuilt(userDataService, timeSlots);
            AddForStructureUpgraded(userDataService, timeSlots);
            AddForItemCrafted(userDataService, timeSlots);

            // skip the first - we don't want a notification for something built in the next hour.
            for (var i = 1; i < timeSlots.Length; i++)
            {
                var timeSlot = timeSlots[i];
                // An empty slot has nothing due in that range.
                if (timeSlot == null)
                {
                    continue;
                }

                ScheduleNotification(timeSlot.SecondsFromNow, timeSlot.NotificationText);
            }

            Mvx.TaggedTrace(this.GetType().Name, "ScheduleTimeSlotNotifications Completed");
        }

        /// <summary>
        /// Adds a timeslot for structures buiilding completed notifications.
        /// </summary>
        /// <param name="userDataService">The user data service.</param>
        /// <param name="timeSlots">The time slots.</param>
        private void AddForStructureBuilt(UserDataService userDataService, IList<TimeSlot> timeSlots)
        {
        }

        /// <summary>
        /// Adds a time slot.
        /// </summary>
        /// <param name="timeSlots">The time slots.</param>
        /// <param name="timeSlot">The time slot.</param>
        private static void AddTimeSlot(IList<TimeSlot> timeSlots, TimeSlot timeSlot)
        {
            var slotIndex = timeSlot.SlotIndex;
            // The first time slot added to a range wins; later ones for the same range are
            // dropped.
            if (timeSlots[timeSlot.SlotIndex] == null)
            {
                timeSlots[timeSlot.SlotIndex] = timeSlot;
            }
        }

        /// <summary>
        /// Adds a timeslot for structure upgrade notifications.
        /// </summary>
        /// <param name="userDataService">The user data service.</param>
        /// <param name="timeSlots">The time slots.</param>
        private void AddForStructureUpgraded(UserDataService userDataService, IList<TimeSlot> timeSlots)
        {
        }

        /// <summary>
        /// Adds a timeslot for item crafted notifications.
        /// </summary>
        /// <param name="userDataService">The user data service.</param>
        /// <param name="timeSlots">The time slots.</param>
        private void AddForItemCrafted(UserDataService userDataService, IList<TimeSlot> timeSlots)
        {
        }

        /// <summary>
        /// Schedules the default notifications.
        /// </summary>
        private void ScheduleDefaultNotifications()
        {
            Mvx.TaggedTrace(this.GetType().Name, "ScheduleDefaultNotifications");

            foreach (var notification in DefaultNotifications)
            {
                // Converts days to seconds, e.g. 14 * 24 * 60 * 60 = 1,209,600. Keys stay far
                // below the size that would overflow an int.
                var secondsFromNow = notification.Key * 24 * 60 * 60;
                var options = notification.Value;
                // Next(Count) returns 0 to Count - 1. A new message is picked on every call, so
                // rescheduling may change the text. An empty list would throw here.
                var message = options[this.Random.Next(options.Count)];

                // Goes through this class's ScheduleNotification so each default notification is
                // traced too.
                this.ScheduleNotification(secondsFromNow, message);
            }

            Mvx.TaggedTrace(this.GetType().Name, "ScheduleDefaultNotifications Completed");
        }

        /// <summary>
        /// A class which represents a time slot for a notification.
        /// </summary>
        private class TimeSlot
        {
            /// <summary>
            /// The notification text.
            /// </summary>
            public string NotificationText = string.Empty;

            /// <summary>
            /// The seconds from now.
            /// </summary>
            public int SecondsFromNow;

            /// <summary>
            /// Gets the index of the slot.
            /// </summary>
            /// <value>The index of the slot.</value>
            public int SlotIndex
            {
                get
                {
                    // Integer division rounds down toward zero: 5,399 seconds gives 1 hour and
                    // 3,599 gives 0. Negative delays of under an hour also give 0.
                    var hours = this.SecondsFromNow / 3600;
                    var slot = 1;
                    // Finds the last start time not above the hours, so TimeSlotStartTimes must
                    // stay ascending. Examples: 2 hours stops at index 2 (start 3) and returns
                    // slot 1. 130 hours runs to the array length and returns slot 9.
                    while (slot < TimeSlotStartTimes.Length && TimeSlotStartTimes[slot] <= hours)
                    {
                        slot++;
                    }

                    // Anything below the first start time, including negative hours, ends in slot
                    // 0, which is never scheduled.
                    return slot - 1;
                }
            }
        }
    }
}

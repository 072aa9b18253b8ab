/*
 * Base for persisted model objects: a Guid key mapped to the SQLite column "_id", plus creation
 * and update timestamps. Each setter stores the value and raises a property change only when it
 * differs.
 */
using System;
using Newtonsoft.Json;
using SQLite;

namespace CalKj.Core.Models
{
    public class BaseDataObject : ObservableObject
    {
        private Guid id;
        private DateTimeOffset createdAt;
        private DateTimeOffset updatedAt;

        [PrimaryKey]
        [Column("_id")]
        [Unique]
        public Guid Id
        {
            get => id;

            set
            {
                if (id == value)
                {
                    return;
                }

                id = value;
                OnPropertyChanged();
            }
        }

        public DateTimeOffset CreatedAt
        {
            get => createdAt;
            set
            {
                // DateTimeOffset.Equals compares the instant, so a value naming the same moment
                // with another offset counts as equal; it is neither stored nor announced.
                if (DateTimeOffset.Equals(createdAt, value))
                {
                    return;
                }

                createdAt = value;
                OnPropertyChanged();
            }
        }

        public DateTimeOffset UpdatedAt
        {
            get => updatedAt;
            set
            {
                if (DateTimeOffset.Equals(updatedAt, value))
                {
                    return;
                }

                updatedAt = value;
                OnPropertyChanged();
            }
        }
    }
}

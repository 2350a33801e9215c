/*
 * Domain service for student records within a tenant. Bunk, state and points balance are updated
 * by finding the student linked to an identity user; the event handlers StudentStateUpdater and
 * StudentPointsBalanceUpdater call into these methods. It also builds serial numbers from term,
 * grade and class codes and checks them against existing ones. It reports students whose latest
 * leave has run out, and answers class-membership queries. SetClassesAsync activates or
 * deactivates student-class rows and writes a history entry for each change. Most methods switch
 * CurrentTenant to the given tenantId, so repository queries filter by that tenant until the scope
 * is disposed.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Zaltavan.School.Approvals;
using Zaltavan.School.Classes;
using Zaltavan.School.Grades;
using Zaltavan.School.Common;
using Zaltavan.School.RewardPoints;
using Zaltavan.School.Schools;
using Zaltavan.School.SchoolGrades;
using Zaltavan.School.Terms;
using Zaltavan.Core;
using Volo.Abp.Data;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Identity;
using Volo.Abp.Uow;

namespace Zaltavan.School.Students
{
    public class StudentManager : StudentManagerBase, IStudentManager
    {
        private readonly ITermRepository _termRepository;
        private readonly IGradeRepository _gradeRepository;
        private readonly IClassRepository _classRepository;
        private readonly ILeaveRepository _leaveRepository;
        private readonly IStudentClassRepository _studentClassRepository;
        private readonly IStudentClassHistoryRepository _studentClassHistoryRepository;
        /// <summary>
        /// Used only by SetClassesAsync, which opens its own unit of work instead of relying on the
        /// [UnitOfWork] attribute.
        /// </summary>
        private readonly IUnitOfWorkManager _unitOfWorkManager;

        /// <summary>
        /// The student repository goes to the base class, which exposes it to these methods as
        /// _studentRepository.
        /// </summary>
        public StudentManager(IStudentRepository studentRepository, 
            ITermRepository termRepository,
            IGradeRepository gradeRepository,
            IClassRepository classRepository,
            ILeaveRepository leaveRepository,
            IStudentClassRepository studentClassRepository,
            IStudentClassHistoryRepository studentClassHistoryRepository,
            IUnitOfWorkManager unitOfWorkManager)
            : base(studentRepository)
        {
            _termRepository = termRepository;
            _gradeRepository = gradeRepository;
            _classRepository = classRepository;
            _leaveRepository = leaveRepository;
            _studentClassRepository = studentClassRepository;
            _studentClassHistoryRepository = studentClassHistoryRepository;
            _unitOfWorkManager = unitOfWorkManager;
        }

        /// <summary>
        /// Looks the student up by linked identity user; a null or empty userId, or no matching
        /// student, changes nothing. A previousUserId other than userId clears the bunk from the
        /// student linked to it who still holds that bunk.
        /// </summary>
        [UnitOfWork]
        public virtual async Task UpdateStudentBunk(Guid? tenantId, Guid? userId, Guid? previousUserId, Guid? bunkId, Guid? roomId)
        {
            using (CurrentTenant.Change(tenantId))
            {
                if (userId != null && userId != Guid.Empty)
                {
                    var students = await _studentRepository.GetQueryableAsync();
                    students = students.Where(s => s.AppUserId == userId);
                    var student = await AsyncExecuter.FirstOrDefaultAsync(students);
                    if (student != null)
                    {
                        student.BunkId = bunkId;
                        student.DormitoryRoomId = roomId;
                        await _studentRepository.UpdateAsync(student);
                    }
                }

                // The previousUserId != userId guard matters because when both are the same user,
                // the block above has just given that student the bunk, and clearing it here would
                // undo that. Matching on BunkId == bunkId leaves alone a previous occupant who has
                // already moved to another bunk.
                if (previousUserId != null && previousUserId != Guid.Empty && previousUserId != userId)
                {
                    var students = await _studentRepository.GetQueryableAsync();
                    students = students.Where(s => s.AppUserId == previousUserId && s.BunkId == bunkId);
                    var previous = await AsyncExecuter.FirstOrDefaultAsync(students);
                    if (previous != null)
                    {
                        previous.BunkId = null;
                        previous.DormitoryRoomId = null;
                        await _studentRepository.UpdateAsync(previous);
                    }
                }
            }
        }

        /// <summary>
        /// Applies a new state to the first student linked to userId. Guid.Empty or no match
        /// changes nothing. StudentStateUpdater calls it with UnderLeave.
        /// </summary>
        [UnitOfWork]
        public virtual async Task UpdateStudentState(Guid? tenantId, Guid userId, StudentStatus state)
        {
            using (CurrentTenant.Change(tenantId))
            {
                if (userId != Guid.Empty)
                {
                    var students = await _studentRepository.GetQueryableAsync();
                    students = students.Where(s => s.AppUserId == userId);
                    var student = await AsyncExecuter.FirstOrDefaultAsync(students);
                    if (student != null)
                    {
                        student.State = state;
                        await _studentRepository.UpdateAsync(student);
                    }
                }
            }
        }


        /// <summary>
        /// Copies pointsBalance as given, so a null balance clears the student's stored balance. A
        /// null or empty userId, or no linked student, leaves everything unchanged.
        /// </summary>
        [UnitOfWork]
        public virtual async Task UpdateStudentPointsBalance(Guid? tenantId, Guid? userId, int? pointsBalance)
        {
            using (CurrentTenant.Change(tenantId))
            {
                if (userId != null && userId != Guid.Empty)
                {
                    var students = await _studentRepository.GetQueryableAsync();

                    students = students.Where(x => x.AppUserId == userId);

                    var student = await AsyncExecuter.FirstOrDefaultAsync(students);

                    if (student != null)
                    {
                        student.PointsBalance = pointsBalance;

                        await _studentRepository.UpdateAsync(student);
                    }
                }
            }
        }


        /// <summary>
        /// 获取新的统一编号。编号规则：学期代码+年级代码+班级代码+序号（3位）+性别代码
        /// </summary>
        /// <returns></returns>
        [UnitOfWork]
        public virtual async Task<string> GetNewSerialNumberAsync(Guid? tenantId, Guid studentId)
        {
                string newSN = string.Empty;

            // This lookup runs under the ambient tenant; tenantId is only applied inside
            // IsExistingSerialNumberAsync. A missing student throws.
            var student = await _studentRepository.GetWithNavigationPropertiesAsync(studentId);

            if (student == null)
            {
                throw new Exception("There is no student: " + studentId);
            }
            // A null term, grade or class, or a null code, interpolates as an empty string, which
            // shortens the prefix.
            var termCode = student.Term?.Code;
            var gradeCode = student.Grade?.Code;
            var classCode = student.Class?.Code;

                string snPrefix = $"{termCode}{gradeCode}{classCode}";
            // The gender enum's numeric value forms the suffix, which the parse below assumes is
            // one character.
            var snSuffix = ((int)student.Student.Gender).ToString();
            var students = await _studentRepository.GetQueryableAsync();
            // These are students in the same term, grade and class that already have a serial
            // number; the current student is included if it has one. Ordering is by string, so the
            // highest sequence comes first as long as the serials share prefix and length.
            students = students.Where(s => s.TermId == student.Student.TermId && 
                                      s.GradeId == student.Student.GradeId && 
                                      s.ClassId == student.Student.ClassId && 
                                      !string.IsNullOrWhiteSpace(s.SerialNumber));
            students = students.OrderByDescending(s => s.SerialNumber);
            var latestStudent = await AsyncExecuter.FirstOrDefaultAsync(students);

            if (latestStudent != null)
            {
                var sn = latestStudent.SerialNumber;

                if (!string.IsNullOrEmpty(sn))
                {
                    //最后的序号
                    int number = int.Parse(sn.Substring(sn.Length - 4, 3));
                    newSN = $"{snPrefix}{(number + 1).FillZero()}{snSuffix}";

                    // Each collision moves one further. From 12 the candidates are 13, then 14,
                    // and so on until one is not found in the tenant.
                    while (await IsExistingSerialNumberAsync(tenantId, newSN))
                    {
                                number++;
                        newSN = $"{snPrefix}{(number + 1).FillZero()}{snSuffix}";
                    }
                }
                else
                {
                    newSN = $"{snPrefix}{(1).FillZero()}{snSuffix}";
                }
            }
            else
            {
                // With no numbered classmates, the sequence starts at 1.
                newSN = $"{snPrefix}{(1).FillZero()}{snSuffix}";
            }

            return newSN;
        }

        [UnitOfWork]
        public virtual async Task<bool> IsExistingSerialNumberAsync(Guid? tenantId, string serialNumber)
        {
            using (CurrentTenant.Change(tenantId))
            {
                // True when any student in the tenant already has this exact serial number.
                var count = await _studentRepository.GetCountAsync(serialNumber: serialNumber);

                if (count > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns a LeaveState marked unavailable only when the student is UnderLeave and their
        /// most recently created leave ended at or before dueDate. Its EndTime is dueDate, not the
        /// leave's end. In every other case it returns null.
        /// </summary>
        [UnitOfWork]
        public virtual async Task<LeaveState> GetLeaveStateNotAvailableAsync(Guid? tenantId, Guid studentId, DateTime dueDate)
        {
            using (CurrentTenant.Change(tenantId))
            {
                var students = await _studentRepository.GetQueryableAsync();
                students = students.Where(s => s.Id == studentId && (int)s.State == (int)StudentStatus.UnderLeave);
                var student = await AsyncExecuter.FirstOrDefaultAsync(students);

                if (student == null)
                {
                    return null;
                }

                //查询学生最新的离校申请
                var leaves = await _leaveRepository.GetQueryableAsync();
                // Leaves are linked by applicant, so the match goes through the student's identity
                // user id, not the student id.
                leaves = leaves.Where(l => l.ApplicantId == student.AppUserId);
                leaves = leaves.OrderByDescending(l => l.CreationTime);
                var myLeave = await AsyncExecuter.FirstOrDefaultAsync(leaves);

                if (myLeave != null && myLeave.EndTime <= dueDate)
                {
                    return new LeaveState { Student = student, Leave = myLeave, EndTime = dueDate, IsAvailable = false };
                }

                return null;
            }
        }

        /// <summary>
        /// 检查学生是否属于某个班级
        /// </summary>
        /// <param name="tenantId"></param>
        /// <param name="studentId"></param>
        /// <param name="classId"></param>
        /// <returns></returns>
        [UnitOfWork]
        public virtual async Task<bool> IsInClassAsync(Guid? tenantId, Guid studentId, Guid classId)
        {
            using (CurrentTenant.Change(tenantId))
            {
                var studentClasses = await _studentClassRepository.GetQueryableAsync();

                // Deactivated memberships do not count, so a student who has left the class gives
                // false.
                studentClasses = studentClasses.Where(sc => sc.StudentId == studentId && sc.ClassId == classId && sc.IsActive == true);

                if (await AsyncExecuter.CountAsync(studentClasses) > 0)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Unlike IsInClassAsync, this also returns inactive rows. It picks the most recently
        /// created row for the pair, or null if there is none.
        /// </summary>
        [UnitOfWork]
        public virtual async Task<StudentClass> GetStudentClassAsync(Guid? tenantId, Guid studentId, Guid classId)
        {
            using (CurrentTenant.Change(tenantId))
            {
                var studentClasses = await _studentClassRepository.GetQueryableAsync();

                studentClasses = studentClasses.Where(sc => sc.StudentId == studentId && sc.ClassId == classId).OrderByDescending(l => l.CreationTime);

                return await AsyncExecuter.FirstOrDefaultAsync(studentClasses);
            }
        }

        /// <summary>
        /// 设置学生的入班与离班，并记录班级历史
        /// </summary>
        /// <param name="tenantId"></param>
        /// <param name="student"></param>
        /// <param name="assignedClasses"></param>
        /// <param name="cancelledClasses"></param>
        /// <returns></returns>
        public virtual async Task SetClassesAsync(Guid? tenantId, Student student, List<StudentClass> assignedClasses, List<StudentClass> cancelledClasses)
        {
            // Runs in its own non-transactional unit of work. The two autoSave batches below are
            // saved separately, so a failure in the history insert does not roll back the
            // deactivations and activations.
            using var uow = _unitOfWorkManager.Begin(requiresNew: true, isTransactional: false);

            var studentClasses = await _studentClassRepository.GetListAsync(studentId: student.Id);

            using (CurrentTenant.Change(tenantId))
            {
                var updatingStudentClasses = new List<StudentClass>();
                var studentClassHistories = new List<StudentClassHistory>();

                //处理清除离班的学生班级
                foreach (var item in cancelledClasses)
                {
                    // The row is reloaded by id so the tracked entity is the one updated. An id
                    // that does not exist makes GetAsync throw and stops the whole method.
                    // Cancelled rows are deactivated and logged even if they were already
                    // inactive.
                    var studentClass = await _studentClassRepository.GetAsync(item.Id);

                    studentClass.IsActive = false;
                    updatingStudentClasses.Add(studentClass);

                    //添加离班学生班级历史记录
                    var studentClassHistory = new StudentClassHistory(
                        GuidGenerator.Create(),
                        student.Id,
                        item.ClassId,
                        item.CheckOutReason,
                        item.CheckOutDate ?? Clock.Now,
                        StudentClassChangeType.Leave
                    )
                    {
                        TenantId = tenantId
                    };
                    studentClassHistories.Add(studentClassHistory);
                }

                //处理增加入班的学生班级
                foreach (var item in assignedClasses)
                {
                    // Assigned items already marked active are skipped with no history. Only
                    // inactive ones are reactivated and logged as a Join.
                    if (!item.IsActive)
                    {
                        var studentClass = await _studentClassRepository.GetAsync(item.Id);

                        studentClass.IsActive = true;
                        updatingStudentClasses.Add(studentClass);

                        //添加入班学生班级历史记录
                        var studentClassHistory = new StudentClassHistory(
                            GuidGenerator.Create(),
                            student.Id,
                            item.ClassId,
                            item.CheckInReason,
                            item.CheckInDate ?? Clock.Now,
                            StudentClassChangeType.Join
                        )
                        {
                            TenantId = tenantId
                        };
                        studentClassHistories.Add(studentClassHistory);

                    }
                }

                // Updates are saved before histories are inserted. Empty lists still pass through
                // both calls.
                await _studentClassRepository.UpdateManyAsync(updatingStudentClasses, autoSave: true);
                await _studentClassHistoryRepository.InsertManyAsync(studentClassHistories, autoSave: true);
            }

            await uow.CompleteAsync();
        }
    }
}

-- V_ARGUMENTS: the arguments of the stored routines, read by OracleDB.ExecuteProcedure to bind them by name.
create or replace view V_ARGUMENTS as
select owner user_name, object_name, package_name, argument_name, data_type, in_out, position
  from all_arguments;
